/*
 * A paged, sliding viewer for the stories the player has unlocked. Start creates one StoryItemNode
 * per owned story and sets the page count. It takes the page width from the prefab's width plus
 * the layout spacing. The arrow buttons and a screen-wide pointer trigger all go through
 * OnClickLeftButton and OnClickRightButton. These keep scrollCount within 0..maxScrollCount and
 * call PageScroll, which tweens moveContent to minus page width times scrollCount. The page text
 * and arrows update when a slide finishes.
 */
using System;
using DG.Tweening;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.PandaInu
{
    public class StoryDialogueControl : DialogueBase
    {
        [SerializeField]
        private ExpansionButton leftButton;      // 左スクロールボタン
        [SerializeField]
        private ExpansionButton rightButton;     // 右スクロールボタン
        [SerializeField]
        private ExpansionButton closeButton;     // 物語を閉じる
        [SerializeField]
        private GameObject storyItemNodePrefab;  // ストーリーNodePrefab
        [SerializeField]
        private Transform targetParent;          // ストーリーNode生成位置
        [SerializeField]
        private RectTransform moveContent;       // 移動するトランスフォーム
        [SerializeField]
        private HorizontalLayoutGroup layoutGroup;      // 横のレイアウトグループ
        [SerializeField]
        private GameObject triggerObject;               // イベントトリガーを付けるオブジェクト
        [SerializeField]
        private TextMeshProUGUI pageCurrentText;        // 現在のページ数
        [SerializeField]
        private TextMeshProUGUI pageMaxText;            // 全体ページ数

        /// <summary>
        /// Zero-based index of the page currently targeted.
        /// </summary>
        private int scrollCount;                        // スクロールした回数
        /// <summary>
        /// Equals the page count minus 1, so it is -1 when no story is owned.
        /// </summary>
        private int maxScrollCount;                     // スクロールできる最大回数
        private float moveNodeOne;                      // ノード１つ文の移動量

        /// <summary>
        /// This is an eighth of a page. For example, a node 600 wide with spacing 40 gives a 640
        /// page and a threshold of 80.
        /// </summary>
        private float thresholdValue;                   // 左右スクロールを判定する閾値

        private Sequence scrollSequence;                    // スクロールアニメーション格納用
        private float startPos;                             // スクロール開始時の座標
        /// <summary>
        /// Added in Awake, so it exists before Start subscribes to it.
        /// </summary>
        private ObservableEventTrigger observableEventTrigger;      // イベントトリガー格納用

        private void Awake()
        {
            // ドコでも触って反応するために画面全体にイベントトリガー
            if (!observableEventTrigger)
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

            // ノードの横幅の長さ
            var nodeWidth = storyItemNodePrefab.GetComponent<RectTransform>().sizeDelta.x;
            // ノード1つ分のサイズ(ノードの横幅の長さ+ノード間の間隔)
            moveNodeOne = nodeWidth + layoutGroup.spacing;

            // 移動する距離の8分の1の長さを閾値にする
            thresholdValue = moveNodeOne * 0.125f;

            // Only owned stories get nodes, but each node receives the real story index. If
            // stories 0 and 2 are owned, there are two pages and the second shows story 2.
            var count = 0;
            // 解放済みの物語だけ生成する
            for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.storyValidMax; i++)
            {
                if (!SingletonMonoBehaviour<GameData>.Instance.StoryDataArray[i].Have)
                {
                    continue;
                }

                var storyItemNode = Instantiate(storyItemNodePrefab, targetParent);
                storyItemNode.GetComponent<StoryItemNode>().SetStoryItemNode(i);
                count++;
            }

            // ページ数設定
            this.pageMaxText.text = count.ToString();
            // scrollCount starts at 0, so the first page reads as 1.
            this.pageCurrentText.text = $"{scrollCount + 1}";
            this.maxScrollCount = count - 1;

            this.leftButton.gameObject.SetActive(scrollCount > 0);
            this.rightButton.gameObject.SetActive(scrollCount < maxScrollCount);
        }

        // スクロールタッチ開始時
        private void SetTriggerPointerDown()
        {
            // A touch stops any running slide, so the content stays where the finger caught it.
            observableEventTrigger.OnPointerDownAsObservable().Subscribe(_ =>
           {
               // クリック時にスクロールのアニメーションを中断する
               if (scrollSequence != null)
               {
                   // Kill skips PageScroll's OnComplete, so the arrows are updated here. The page
                   // text changes only after the next slide completes.
                   if (scrollSequence.IsPlaying())
                   {
                       // アニメーションが再生中なら停止する
                       scrollSequence.Kill();
                       ScrollButtonSetActive();
                   }
               }
               // ドラッグ開始された位置
               startPos = moveContent.localPosition.x;

           }).AddTo(this);
        }

        // スクロールタッチ終了時
        private void SetTriggerPointerUp()
        {
            // dragValue is how far moveContent moved between press and release. For example,
            // moving from -640 to -540 gives +100.
            observableEventTrigger.OnPointerUpAsObservable().Subscribe(_ =>
            {
                // ドラッグ終了した位置
                var endPos = moveContent.localPosition.x;

                // ドラッグ終了地点－ドラッグ開始地点
                var dragValue = endPos - startPos;

                // 指定した大きさ(移動する距離の8分の1の距離以内)の時は元の位置へ戻す
                if (Mathf.Abs(dragValue) < thresholdValue)
                {
                    // Below the threshold the current page is tweened again, which snaps the
                    // content back.
                    PageScroll();
                    return;
                }

                // スクロールの方向を判定する
                if (dragValue > 0.0f)
                {
                    // A positive drag moved the content right and goes to the previous page. A
                    // negative drag goes to the next one.
                    OnClickLeftButton();
                }
                else
                {
                    OnClickRightButton();
                }

            }).AddTo(this);
        }

        // 左スクロールボタンを押した時
        private void OnClickLeftButton()
        {
            // At the first page a drag past the edge snaps back.
            if (scrollCount <= 0)
            {
                PageScroll();
                return;
            }
            scrollCount--;
            PageScroll();
        }

        // 右スクロールボタンを押した時
        private void OnClickRightButton()
        {
            if (scrollCount >= maxScrollCount)
            {
                // At the last page, a drag past the edge snaps back in the same way.
                PageScroll();
                return;
            }
            scrollCount++;
            PageScroll();
        }

        // ページスクロールのアニメーション
        private void PageScroll()
        {
            // 前のアニメーション中だったら止める
            if (scrollSequence != null)
            {
                if (scrollSequence.IsPlaying())
                {
                    // The earlier sequence is killed unfinished, and its OnComplete never runs.
                    scrollSequence.Kill();
                }
            }

            scrollSequence = DOTween.Sequence();
            // 動きの指定
            scrollSequence.SetEase(Ease.InOutQuad);

            // スクロール
            scrollSequence.Append(moveContent.DOAnchorPosX(moveNodeOne * scrollCount * -1.0f, 0.5f));

            // On finish the arrows and page number update, the page-turn sound plays, and the
            // field is cleared. A later touch or scroll then finds no sequence running.
            scrollSequence.OnComplete(() => {
                ScrollButtonSetActive();
                this.pageCurrentText.text = $"{scrollCount + 1}";
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "page_turning");
                scrollSequence.Complete();
                scrollSequence = null;
            });
        }

        // スクロールボタンの表示・非表示決定
        private void ScrollButtonSetActive()
        {
            this.leftButton.gameObject.SetActive(scrollCount > 0);
            this.rightButton.gameObject.SetActive(scrollCount < maxScrollCount);
        }

        // 物語を閉じる
        private void OnClickCloseButton()
        {
            CloseDialogue();
        }
    }
}
