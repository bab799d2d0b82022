/*
 * Shows the text of the current dream in a balloon and reports taps on it. For Japanese it swaps
 * in a sprite mesh chosen by `FantasyImageIndex`; for any other language it fills the text mesh
 * with a localized string whose key comes from `FantasyRank` and `FantasyCategory` in
 * `GameRulesData`.
 */
using TMPro;
using UnityEngine;
using System;
using Anima2D;
using UniRx;
using UniRx.Triggers;

namespace TelvaBex.PandaInu
{
    public class FantasyBalloon : MonoBehaviour
    {
        [SerializeField] private FantasyData fantasyData;
        // タップ範囲
        [SerializeField] private GameObject tapArea;
        // アニメーション
        [SerializeField] private Animator animator;
        // テキスト
        [SerializeField] private TextMeshPro balloonTextMesh;
        // テキストメッシュの描画方法
        [SerializeField] private MeshRenderer balloonTextMeshRender;
        // スプライトメッシュのれんだ
        [SerializeField] private SpriteMeshInstance balloonTextSpriteMesh;

        // 吹き出しのテキストを設定する
        public void SetFantasyBalloonText()
        {
            // 夢の画像番号
            int index = (int)GameRulesData.Instance.FantasyImageIndex;

            // 日本語の場合
            if (LocalizeRepository.Instance.LanguageType == SystemLanguage.Japanese)
            {
                // SpriteMeshの設定
                this.balloonTextMeshRender.enabled = true;
                this.balloonTextSpriteMesh.spriteMesh = this.fantasyData.fantasySpriteMesh[index];
            }
            // その他の言語
            else
            {
                this.balloonTextMesh.enabled = true;
                // Rank and category are shifted by one in the key: rank 0 with category 2 gives
                // "fantasy_1_3".
                var stringKey = string.Format("fantasy_{0}_{1}", 
                    GameRulesData.Instance.FantasyRank + 1, 
                    GameRulesData.Instance.FantasyCategory + 1);
                this.balloonTextMesh.text = LocalizeRepository.Instance.GetLocalizeText(stringKey);
            }
        }

        // タップしたときのイベント設定
        public void SetSubscribeEventTrigger(Action tapAction)
        {
            // Each call adds a new trigger component to the tap area, so the method should be
            // called once per balloon; the subscription is disposed along with this balloon.
            this.tapArea.gameObject.AddComponent<ObservableEventTrigger>()
                .OnPointerClickAsObservable()
                .Subscribe(_ => tapAction())
                .AddTo(this);
        }
    }
}
