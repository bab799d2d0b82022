/*
 * Runs the loading screen dialogue. Start fills four localized captions keyed loading_text_1 to
 * loading_text_4 and cycles them on a timer. One frame later it shows the rectangle banner ad and
 * begins polling SceneSequencer every Update. The progress bar follows TotalProgress, and the
 * character sprite swaps past 0.9. When IsLoading turns false, the banner is hidden and the
 * dialogue is closed.
 */
using UniRx;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// ロード画面の処理
    /// </summary>
    public class LoadingControl : DialogueBase
    {
        /// <summary>
        /// Seconds between caption changes.
        /// </summary>
        [SerializeField] private float loadingTextChangeTime = 0.2f;
        [SerializeField] private Image lodadingBar = null;
        /// <summary> ローディング中に表示するキャラ画像 </summary>
        [SerializeField] private Image charaImage = null;
        /// <summary> ロードが終わった時に表示する画像 </summary>
        [SerializeField] private Sprite loadingComplete = null;
        /// <summary> ローディング中に表示するテキスト </summary>
        [SerializeField] private TextMeshProUGUI loadingText = null;
            
        /// <summary>
        /// Sized by the static LoadingTextMaxCount, which is initialized before instance fields, so
        /// the array holds 4 entries.
        /// </summary>
        private string[] loadingTexts = new string[LoadingTextMaxCount];
        private int loadingTextCount = 0;
        private static readonly int LoadingTextMaxCount = 4;

        private void Start()
        {
            // ローカライズテキストを配列に格納
            for (int i = 0; i < loadingTexts.Length; i++)
            {
                loadingTexts[i] = LocalizeRepository.Instance.GetLocalizeText($"loading_text_{i + 1}");
            }

            SetObservableLoadingText();

            // 起動時は処理が重くならないように1フレーム開けて処理を開始する
            Observable
                .NextFrame()
                .Subscribe(_ =>
                {
                    // Banner 広告読み込み開始
                    GoogleAdsUtility.Instance.EnableRectangleBanner(true);
                    SetObservableEnableRectangle();
                    SetObservableLoadingBar();
                })
                .AddTo(this);
        }

        /// <summary>
        /// Because the counter only advances after the text is set, the first tick writes index 0
        /// again; the captions shown run 0, 0, 1, 2, 3, 0, 1, and so on.
        /// </summary>
        private void SetObservableLoadingText()
        {
            // 起動直後に最初のテキストをセット
            loadingText.text = loadingTexts[loadingTextCount];

            Observable
                .Interval(TimeSpan.FromSeconds(loadingTextChangeTime))
                .Subscribe(_ =>
                {
                    // loadingTextCountに該当するテキストに変更する
                    loadingText.text = loadingTexts[loadingTextCount];

                    // 次に表示するテキストのインデックス番号をカウントアップ
                    loadingTextCount++;

                    // loadingTextCountがローディングテキストの数を上回ったら初めのインデックスに戻す
                    if (loadingTextCount >= LoadingTextMaxCount)
                    {
                        loadingTextCount = 0;
                    }
                })
                .AddTo(this);
        }
       
        /// <summary>
        /// Polls IsLoading every Update frame and emits only when it changes; only emissions of
        /// false reach the handler.
        /// </summary>
        private void SetObservableEnableRectangle()
        {
            this
                .ObserveEveryValueChanged(value => SceneSequencer.Instance.IsLoading, FrameCountType.Update)
                .Where(value => value == false)
                .Subscribe(value =>
                {
                    // ローディング終了時に Banner 広告を非表示
                    GoogleAdsUtility.Instance.EnableRectangleBanner(false);
                    DialogueManager.Instance.CloseDialogue();
                })
                .AddTo(this);
        }
        
        /// <summary>
        /// Ignores any progress below the current fill, so the bar never moves backward; for
        /// example, 0.5 after 0.6 leaves it at 0.6.
        /// </summary>
        private void SetObservableLoadingBar()
        {
            this
                .ObserveEveryValueChanged(value => SceneSequencer.Instance.TotalProgress, FrameCountType.Update)
                .Subscribe(value =>
                {
                    if (value < lodadingBar.fillAmount)
                    {
                        return;
                    }

                    // Only values above 0.9 swap in the completion sprite, and nothing swaps it
                    // back.
                    if (value > 0.9f)
                    {
                        charaImage.sprite = loadingComplete;
                    }

                    lodadingBar.fillAmount = value;
                })
                .AddTo(this);
        }
    }
}
