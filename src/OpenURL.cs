using UnityEngine;
using TelvaBex.PandaInu;

namespace TelvaBex
{
    /// <summary>
    /// Opens a store or web page set per platform in the inspector.
    /// </summary>
    public class OpenURL : MonoBehaviour
    {
        public string URLNameForIOS { get { return urlNameForIOS; } set { urlNameForIOS = value; } }
        public string URLNameForAndroid { get { return urlNameForAndroid; } set { urlNameForAndroid = value; } }
        [SerializeField] string urlNameForIOS = string.Empty;
        [SerializeField] string urlNameForAndroid = string.Empty;

        /// <summary>
        /// The field for the running platform is used; if it is empty an empty string goes to
        /// Application.OpenURL.
        /// </summary>
        public void Run()
        {
            string URLName = string.Empty;

            // iOS
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                URLName = urlNameForIOS;
            }
            // Android
            else if (urlNameForAndroid.Length > 0)
            {
                URLName = urlNameForAndroid;
            }

            Application.OpenURL(URLName);
        }
    }
}
