using TelvaBex;
using UnityEngine;
using UnityEngine.UI;

namespace PandaInu.Player
{
    /// <summary>
    /// What the button's saved OnClick entry does in a scene: a click runs the OpenURL beside it.
    /// </summary>
    public class OpenURLOnClick : MonoBehaviour
    {
        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(GetComponent<OpenURL>().Run);
        }
    }
}
