using UnityEngine;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// Base of the components that show a localised resource; holds its key.
    /// </summary>
    public class LocalizeSetter : MonoBehaviour
    {
        [SerializeField] protected string seachName = "";
    }
}
