/*
 * Lets the user choose Japanese, English or Korean. Choosing the current language only closes this
 * dialogue. Any other choice opens a confirm dialogue: its yes button applies the language, saves,
 * clears game data and loads the title scene, and its no button closes this dialogue.
 */
using UnityEngine;
using TelvaBex.MobileUtility;

namespace TelvaBex.PandaInu
{
    public class LanguageDialogueControl : DialogueBase
    {
        [SerializeField]
        private ExpansionButton japaneseButton;

        [SerializeField]
        private ExpansionButton englishButton;

        [SerializeField]
        private ExpansionButton koreanButton;

        [SerializeField]
        private ExpansionButton closeButton;

        [SerializeField]
        private GameObject languageConfirmDialogue;

        [SerializeField]
        private SceneList titleScene;

        /// <summary>
        /// Holds the pending choice from the moment the confirm dialogue opens until yes is
        /// pressed.
        /// </summary>
        private SystemLanguage selectLanguage = SystemLanguage.Japanese;

        private void Start()
        {
            japaneseButton.AddListener(() => OnClickLanguageButton(SystemLanguage.Japanese));
            englishButton.AddListener(() => OnClickLanguageButton(SystemLanguage.English));
            koreanButton.AddListener(() => OnClickLanguageButton(SystemLanguage.Korean));
            closeButton.AddListener(CloseDialogue);
        }

        private void OnClickLanguageButton(SystemLanguage systemLanguage)
        {
            if(systemLanguage == SingletonMonoBehaviour<LocalizeRepository>.Instance.LanguageType)
            {
                CloseDialogue();
                return;
            }
            OpenDialogue(languageConfirmDialogue, DialogueManager.DialogueType.FrontUI);
            selectLanguage = systemLanguage;
            // The confirm instance is taken as the top pop-up right after opening, so this relies
            // on OpenDialogue placing it on top.
            var confirm = SingletonMonoBehaviour<DialogueManager>.Instance.GetPopUpTopDialogue().GetComponent<LanguageConfirmDialogue>();
            confirm.YesButton.AddListener(OnClickYesButton);
            confirm.NoButton.AddListener(CloseDialogue);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot((int)SEPlayer.Variation.Default,
                            "tap");
        }

        private void OnClickYesButton()
        {
            SingletonMonoBehaviour<IMobileUtility>.Instance.EnableNativeAd(false);
            SingletonMonoBehaviour<GameData>.Instance.EnterBackgroundTime = Utility.GetTime();
            SingletonMonoBehaviour<LocalizeRepository>.Instance.LanguageType = selectLanguage;
            SingletonMonoBehaviour<DialogueManager>.Instance.AllDialogueClose();
            // Save runs before Clear, so data is written before GameData is reset and the title
            // scene loads.
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();
            SingletonMonoBehaviour<GameData>.Instance.Clear();
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(titleScene);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot((int)SEPlayer.Variation.Default,
                "tap");
        }
    }
}
