/*
 * Builds a paged how-to carousel with one node per sprite entry, each showing two localized texts
 * and two images, and snaps the content with DOTween to multiples of one node width plus spacing.
 * Swipes on the trigger object and the left and right buttons all end in PageScroll. PageScroll
 * tweens to the page in scrollCount and, when the tween completes, updates the counter and the
 * arrows. Awake adds the event trigger before Start subscribes to it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

namespace TelvaBex.PandaInu
{
    public class HowtoDialogueControl : DialogueBase
    {
        [SerializeField]
        private ExpansionButton leftButton;

        [SerializeField]
        private ExpansionButton rightButton;

        [SerializeField]
        private ExpansionButton closeButton;

        [SerializeField]
        private GameObject howtoNodePrefab;

        [SerializeField]
        private GameObject triggerObject;

        [SerializeField]
        private Transform targetParent;

        [SerializeField]
        private RectTransform moveContent;

        [SerializeField]
        private HorizontalLayoutGroup layoutGroup;

        [SerializeField]
        private TextMeshProUGUI pageCurrentText;

        [SerializeField]
        private TextMeshProUGUI pageMaxText;

        [SerializeField]
        private HowtoSpriteData howtoSpriteData;

        /// <summary>
        /// Zero-based current page, kept between 0 and maxScrollCount.
        /// </summary>
        private int scrollCount = 0;

        private int maxScrollCount;

        /// <summary>
        /// Distance in content units between neighbouring pages.
        /// </summary>
        private float moveNodeOne;

        /// <summary>
        /// A drag shorter than an eighth of a page snaps back. For example, a node width of 800
        /// plus spacing of 40 gives 840, so the threshold is 105.
        /// </summary>
        private float thresholdValue;

        private Sequence scrollSequence;

        private float startPos = 0.0f;

        private ObservableEventTrigger observableEventTrigger;

        private void Awake()
        {
            if (observableEventTrigger == null)
            {
                observableEventTrigger = triggerObject.AddComponent<ObservableEventTrigger>();
            }
        }

        private void Start()
        {
            SetTriggerPointerDown();
            SetTriggerPointerUp();
            leftButton.AddListener(OnClickLeftButton);
            rightButton.AddListener(OnClickRightButton);
            closeButton.AddListener(OnClickCloseButton);

            float nodeWidth = howtoNodePrefab.GetComponent<RectTransform>().sizeDelta.x;
            moveNodeOne = nodeWidth + layoutGroup.spacing;

            thresholdValue = moveNodeOne / 8.0f;

            int nodeMax = howtoSpriteData.howtoSprites.Length;
            for (int i = 0; i < nodeMax; i++)
            {
                var node = Instantiate(howtoNodePrefab, targetParent);
                var itemNode = node.GetComponent<HowtoItemNode>();

                // Keys are one-based, so the first node reads howto_msg_1_1 and howto_msg_1_2.
                string key1 = string.Format("howto_msg_{0}_1", i + 1);
                string key2 = string.Format("howto_msg_{0}_2", i + 1);
                itemNode.HowtoTexts[0].text = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(key1);
                itemNode.HowtoTexts[1].text = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(key2);

                itemNode.HowtoImages[0].sprite = howtoSpriteData.howtoSprites[i].upper;
                itemNode.HowtoImages[1].sprite = howtoSpriteData.howtoSprites[i].lower;

            }

            pageMaxText.text = nodeMax.ToString();

            pageCurrentText.text = string.Format("{0}", scrollCount + 1);

            // With one sprite this is 0, so both arrows start hidden.
            maxScrollCount = nodeMax - 1;

            leftButton.gameObject.SetActive(scrollCount > 0);
            rightButton.gameObject.SetActive(scrollCount < maxScrollCount);
        }

        private void SetTriggerPointerDown()
        {
            observableEventTrigger.OnPointerDownAsObservable()
                .Subscribe(_ =>
                {
                    // A press during a tween stops it in place and refreshes the arrows. The
                    // counter is not updated, because a killed tween's OnComplete does not run.
                    if (scrollSequence != null && scrollSequence.IsPlaying())
                    {
                        scrollSequence.Kill();
                        ScrollButtonSetActive();
                    }
                    startPos = moveContent.localPosition.x;
                }).AddTo(this);
        }

        private void SetTriggerPointerUp()
        {
            observableEventTrigger.OnPointerUpAsObservable()
                .Subscribe(_ =>
                {
                    float endPos = moveContent.localPosition.x;
                    // delta > 0 means the content moved right, toward page one.
                    float delta = endPos - startPos;
                    // With a threshold of 105, a 60-unit drag snaps back, while a −200 drag moves
                    // to the next page.
                    if (Mathf.Abs(delta) < thresholdValue)
                    {
                        PageScroll();
                    }
                    else
                    {
                        // At either end, the Left/Right guard snaps back to the current page.
                        if (delta > 0)
                        {
                            OnClickLeftButton();
                        }
                        else
                        {
                            OnClickRightButton();
                        }

                    }

                }).AddTo(this);
        }

        /// <summary>
        /// At the first page it still calls PageScroll, so a drag snaps back instead of leaving the
        /// content displaced.
        /// </summary>
        private void OnClickLeftButton()
        {

            if (scrollCount <= 0)
            {
                PageScroll();
                return;
            }
            scrollCount--;
            PageScroll();
        }

        private void OnClickRightButton()
        {
            // At the last page it still calls PageScroll, so the content snaps back.
            if (scrollCount >= maxScrollCount)
            {
                PageScroll();
                return;
            }
            scrollCount++;
            PageScroll();
        }

        private void PageScroll()
        {
            // A running tween is killed so it can't fight the new one.
            if (scrollSequence != null && scrollSequence.IsPlaying())
            {
                scrollSequence.Kill();
            }

            scrollSequence = DOTween.Sequence();
            scrollSequence.SetEase(Ease.Linear);

            // The target x is minus the page index times the page width; for example, page 2 with
            // a width of 840 gives −1680, reached over 0.5 seconds.
            scrollSequence.Append(moveContent.DOAnchorPosX(moveNodeOne * scrollCount * -1.0f, 0.5f));
            scrollSequence.OnComplete(() =>
            {
                ScrollButtonSetActive();
                pageCurrentText.text = string.Format("{0}", scrollCount + 1);
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot((int)SEPlayer.Variation.Default,
                "page_turning");
                scrollSequence.Complete();
                // The reference is cleared so later IsPlaying checks see no running tween.
                scrollSequence = null;
            });
        }

        /// <summary>
        /// Left shows only past the first page and right only before the last page.
        /// </summary>
        private void ScrollButtonSetActive()
        {
            leftButton.gameObject.SetActive(scrollCount > 0);
            rightButton.gameObject.SetActive(scrollCount < maxScrollCount);
        }

        private void OnClickCloseButton()
        {
            CloseDialogue();
        }
    }
}
