// Stand-in for Unity's renderers, Camera, Animator, BoxCollider2D, SortingGroup, SpriteAtlas and SplashScreen: they hold values, nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    /// <summary>A renderer holds its values; nothing is drawn.</summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];

        public void SetPositions(Vector3[] positions)
        {
            points = (Vector3[])positions.Clone();
        }

    }

    /// <summary>
    /// An orthographic camera looking along +z over the fixed screen (Screen.width x Screen.height): the screen's
    /// height spans twice orthographicSize world units around the camera's position.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get { return allCameras.FirstOrDefault(camera => camera.gameObject.CompareTag("MainCamera")); }
        }

        public static Camera[] allCameras
        {
            get { return FindObjectsOfType<Camera>().Where(camera => camera.enabled).ToArray(); }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>Screen pixels (z: distance in front of the camera) to a world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(
                center.x + (position.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                center.y + (position.y / Screen.height - 0.5f) * 2f * orthographicSize,
                center.z + position.z);
        }

        /// <summary>A world point to screen pixels (z: distance in front of the camera).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(
                ((position.x - center.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((position.y - center.y) / (2f * orthographicSize) + 0.5f) * Screen.height,
                position.z - center.z);
        }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>Length of the state in seconds (one second for the stand-in's states).</summary>
        public float length { get; internal set; }
    }

    /// <summary>An animator with no clips: it keeps its speed; triggers have no state to start.</summary>
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        public void SetTrigger(string name)
        {
        }

        /// <summary>Restarts a state (by hash) at a normalized time; the stand-in has no states to move.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { length = 1f };
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Groups renderers for sorting; it only keeps its values.</summary>
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    /// <summary>The phone's start-up splash, already over.</summary>
    public static class SplashScreen
    {
        public static bool isFinished
        {
            get { return true; }
        }
    }
}

namespace UnityEngine.U2D
{
    /// <summary>A sprite atlas: GetSprite gives a blank sprite with the asked name.</summary>
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name)
        {
            return new Sprite { name = name };
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>Unity's social platform interface; src only imports this namespace.</summary>
    public interface ISocialPlatform
    {
    }
}
