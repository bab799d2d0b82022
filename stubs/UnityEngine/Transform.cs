// Stand-in for Unity's UnityEngine.Transform and RectTransform: hierarchy, siblings, local and world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation and scale of a GameObject, and its place in the hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> Children = new List<Transform>();
        private Vector3 localPositionValue;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        internal Transform()
        {
        }

        /// <summary>Takes the place of another transform of the same GameObject (Transform to RectTransform).</summary>
        internal void TakeOver(Transform old)
        {
            localRotationValue = old.localRotationValue;
            localScaleValue = old.localScaleValue;
            parentTransform = old.parentTransform;
            if (parentTransform != null)
            {
                parentTransform.Children[parentTransform.Children.IndexOf(old)] = this;
            }
            SetLocalPosition(old.GetLocalPosition());
            foreach (var child in old.Children)
            {
                Children.Add(child);
                child.parentTransform = this;
            }
            old.Children.Clear();
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount
        {
            get { return Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return Children.ToArray().GetEnumerator();
        }

        /// <summary>Moves this transform under newParent (null: a root of its scene); keeps the world placement when worldPositionStays.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform)
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentTransform != null)
            {
                parentTransform.Children.Remove(this);
            }
            else
            {
                gameObject.Scene?.Roots.Remove(gameObject);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.Children.Add(this);
                EngineHost.MoveToScene(gameObject, newParent.gameObject.Scene, false);
            }
            else
            {
                EngineHost.MoveToScene(gameObject, gameObject.Scene, true);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent != null ? newParent.lossyScale : Vector3.one;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            if (wasActive != gameObject.activeInHierarchy)
            {
                EngineHost.RefreshHierarchy(gameObject);
            }
        }

        private static float Divide(float value, float by)
        {
            return by == 0f ? 0f : value / by;
        }

        private List<Transform> Siblings
        {
            get { return parentTransform?.Children; }
        }

        public void SetSiblingIndex(int index)
        {
            var siblings = Siblings;
            if (siblings != null)
            {
                siblings.Remove(this);
                siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
            }
            else if (gameObject.Scene != null)
            {
                var roots = gameObject.Scene.Roots;
                roots.Remove(gameObject);
                roots.Insert(Mathf.Clamp(index, 0, roots.Count), gameObject);
            }
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        /// <summary>Finds a descendant by a path of child names separated by '/'.</summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.Children.Find(child => child.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public bool IsChildOf(Transform other)
        {
            for (var current = this; current != null; current = current.parentTransform)
            {
                if (current == other)
                {
                    return true;
                }
            }
            return false;
        }

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return localPositionValue;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            localPositionValue = value;
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 position
        {
            get { return parentTransform != null ? parentTransform.TransformPoint(localPosition) : localPosition; }
            set { localPosition = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentTransform != null ? parentTransform.rotation * localRotationValue : localRotationValue; }
            set { localRotationValue = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// The world scale here is the component-wise product of the ancestors' local scales, with
        /// rotation ignored, unlike Unity, whose lossyScale comes from the world matrix. The two
        /// agree when every ancestor's scale is uniform or no rotation lies between them, but
        /// differ when a rotated parent has a non-uniform scale. SetParent with worldPositionStays
        /// rebuilds localScale by dividing by this value, so it inherits the same difference.
        /// </summary>
        public Vector3 lossyScale
        {
            get { return parentTransform != null ? Vector3.Scale(parentTransform.lossyScale, localScaleValue) : localScaleValue; }
        }

        /// <summary>Local point to world point.</summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotationValue * Vector3.Scale(localScaleValue, point);
            return parentTransform != null ? parentTransform.TransformPoint(inParent) : inParent;
        }

        /// <summary>World point to local point.</summary>
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentTransform != null ? parentTransform.InverseTransformPoint(point) : point;
            Vector3 unrotated = Quaternion.Inverse(localRotationValue) * (inParent - localPosition);
            return new Vector3(Divide(unrotated.x, localScaleValue.x), Divide(unrotated.y, localScaleValue.y), Divide(unrotated.z, localScaleValue.z));
        }

        /// <summary>Rotates by Euler angles in degrees, in local space.</summary>
        public void Rotate(Vector3 eulers)
        {
            localRotationValue = localRotationValue * Quaternion.Euler(eulers);
        }

    }

    /// <summary>
    /// A transform for UI: anchors and pivot in the parent's rect. anchoredPosition is kept, and localPosition
    /// is derived from it, so a resized parent moves anchored children as in Unity.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        private Vector2 anchoredPositionValue;
        private float localZ;

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return anchoredPositionValue; }
            set { anchoredPositionValue = value; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchoredPositionValue.x, anchoredPositionValue.y, localZ); }
            set { anchoredPositionValue = value; localZ = value.z; }
        }

        private Rect ParentRect
        {
            get
            {
                var parentRect = parent as RectTransform;
                return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
            }
        }

        /// <summary>The rect in local space: size from anchors and sizeDelta, placed by the pivot.</summary>
        public Rect rect
        {
            get
            {
                Rect parentRect = ParentRect;
                float width = parentRect.width * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float height = parentRect.height * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * width, -pivot.y * height, width, height);
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                Rect parentRect = ParentRect;
                return new Vector2(
                    parentRect.x + parentRect.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x),
                    parentRect.y + parentRect.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 reference = AnchorReference;
            return new Vector3(reference.x + anchoredPositionValue.x, reference.y + anchoredPositionValue.y, localZ);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 reference = AnchorReference;
            anchoredPositionValue = new Vector2(value.x - reference.x, value.y - reference.y);
            localZ = value.z;
        }

    }
}
