using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// The memo menu: opens the Settings, Record, Story, Layout editor, How-to and Language
    /// dialogues as pop-ups, and shows which diaries (companion stories) are unlocked.
    /// </summary>
    public class GameMenuControl : DialogueBase
    {
        private static readonly string SecretDisplayNameKey = "secret_displayName";
        private static readonly string DiaryNameKey = "friend_data_name_{0}";

        [SerializeField]
        private ExpansionButton settingButton;
        [SerializeField]
        private ExpansionButton recordButton;
        [SerializeField]
        private ExpansionButton storyButton;
        [SerializeField]
        private ExpansionButton layoutButton;
        [SerializeField]
        private ExpansionButton howtoButton;
        [SerializeField]
        private ExpansionButton languageButton;
        [SerializeField]
        private GameObject settingDialoguePrefab;
        [SerializeField]
        private GameObject recordDialoguePrefab;
        [SerializeField]
        private GameObject storyDialoguePrefab;
        [SerializeField]
        private GameObject rearrangingDialoguePrefab;
        [SerializeField]
        private GameObject howtoDialoguePrefab;
        [SerializeField]
        private GameObject languageDialoguePrefab;
        /// <summary>
        /// Diary pictures, one entry per story index.
        /// </summary>
        [SerializeField]
        private DiaryDataList diaryDataList;
        /// <summary>
        /// One image and one title per story index up to storyValidMax.
        /// </summary>
        [SerializeField]
        private Image[] diaryImages;
        [SerializeField]
        private TextMeshProUGUI[] diaryTitleTexts;

        private RoomControl roomControl;
        private AnimationManager animationManager;

        /// <summary>
        /// Keeps the room and animation controls that the layout editor is handed when it opens.
        /// </summary>
        public void Initialize(RoomControl roomControl, AnimationManager animationManager)
        {
            this.roomControl = roomControl;
            this.animationManager = animationManager;
        }

        /// <summary>
        /// An unlocked diary shows its picture and its companion's name; a locked one hides the
        /// picture and shows the secret name.
        /// </summary>
        public void SetUpDiaryStatus()
        {
            for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.storyValidMax; i++)
            {
                var have = SingletonMonoBehaviour<GameData>.Instance.StoryDataArray[i].Have;
                diaryImages[i].enabled = have;
                if (have)
                {
                    diaryImages[i].sprite = diaryDataList.list[i].story;
                }

                var key = have ? string.Format(DiaryNameKey, i + 1) : SecretDisplayNameKey;
                diaryTitleTexts[i].text = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(key);
            }
        }

        private void Start()
        {
            settingButton.AddListener(() => OnClickDialogueButton(settingDialoguePrefab));
            recordButton.AddListener(() => OnClickDialogueButton(recordDialoguePrefab));
            storyButton.AddListener(() => OnClickDialogueButton(storyDialoguePrefab));
            layoutButton.AddListener(OnClickLayoutButton);
            howtoButton.AddListener(() => OnClickDialogueButton(howtoDialoguePrefab));
            languageButton.AddListener(() => OnClickDialogueButton(languageDialoguePrefab));
        }

        private void OnClickDialogueButton(GameObject dialoguePrefab)
        {
            OpenDialogue(dialoguePrefab, DialogueManager.DialogueType.FrontUI);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        /// <summary>
        /// The layout editor just opened is the top pop-up; it edits the room this menu was
        /// handed.
        /// </summary>
        private void OnClickLayoutButton()
        {
            OpenDialogue(rearrangingDialoguePrefab, DialogueManager.DialogueType.FrontUI);
            var rearranging = SingletonMonoBehaviour<DialogueManager>.Instance.GetPopUpTopDialogue().GetComponent<RearrangingDialogueControl>();
            rearranging.Initialize(roomControl, animationManager);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }
    }
}
