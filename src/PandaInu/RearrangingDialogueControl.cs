/*
 * Runs the room rearranging dialogue. Initialize locks room objects, hides the back and middle
 * canvases, creates a layer under the room's rearrange parent and passes it to the character,
 * friend and room controls, then wires the buttons. The shared supporter.SelectType links the
 * parts: tab switching moves it between BackGround and the remembered character-side selection,
 * and two subscriptions on it animate the reset button and change its sprite. Cancel and OK both
 * end in CloseDialogueButton, which restores the canvases and room object movement and destroys
 * the layer. OK first saves all three controls and then rebuilds animations and the room.
 * Initialize must run before any button responds, since it adds their listeners.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using System;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// 配置ダイアログのコントロール
    /// </summary>
    public class RearrangingDialogueControl : DialogueBase
    {
        /// <summary>部屋のコントロールクラス</summary>
        [SerializeField]
        RoomRearrangingControl roomRearrangingControl = null;

        /// <summary>キャラクターのコントロールクラス</summary>
        [SerializeField]
        FriendRearrangingControl friendRearrangingControl = null;

        /// <summary>とくぼよのコントロールクラス</summary>
        [SerializeField]
        CharaRearrangingControl charaRearrangingControl = null;

        /// <summary>本機能のサポートクラス</summary>
        [SerializeField]
        RearrangingSystemSupporter supporter = null;

        /// <summary>キャンセルボタン</summary>
        [SerializeField]
        ExpansionButton cancelButton = null;

        /// <summary>OKボタン</summary>
        [SerializeField]
        ExpansionButton okButton = null;

        /// <summary>梅吉の表示非表示</summary>
        [SerializeField]
        ExpansionButton umekichiVisibleButton = null;

        /// <summary>UIの表示非表示ボタン</summary>
        [SerializeField]
        ExpansionButton uiVisibleButton = null;

        /// <summary>リセットボタン</summary>
        [SerializeField]
        ExpansionButton resetButton = null;

        /// <summary>表示非表示のトグル</summary>
        bool uiVisibleSwich = true;

        /// <summary>リセットボタンのスプライト</summary>
        [SerializeField]
        Sprite[] resetButtonSprites = null;

        /// <summary>配置用レイヤーのプレハブ</summary>
        [SerializeField]
        GameObject roomLayerPrefab = null;

        /// <summary>
        /// Receives the BordVisible and BordUnVisible triggers from OnClickUIVisibleButton.
        /// </summary>
        [SerializeField]
        Animator dialogueVisibleAnimator = null;

        /// <summary>リセットボタンのアニメーター</summary>
        [SerializeField]
        Animator resetButtonAnimator = null;

        CompositeDisposable timeOutDisposables = new CompositeDisposable();

        /// <summary>板タイプ</summary>
        public enum BordType
        {
            Characters,     // キャラクターズ
            BackGround,     // 部屋
        }

        /// <summary>現在の板タイプ</summary>
        // Starts on the other tab, so that Initialize's switch to Characters is applied.
        BordType bordType = BordType.BackGround;

        /// <summary>仮の選択状態</summary>
        RearrangingSystemSupporter.EditSelectType editSelectTypeTemp = RearrangingSystemSupporter.EditSelectType.None;

        /// <summary>タブのデータ</summary>
        [Serializable]
        public class RearrangingTabData
        {
            /// <summary>
            /// For each tab this holds the button that selects it, the board transform brought to
            /// the front, and the tab image that gets recolored.
            /// </summary>
            public ExpansionButton charactersBordButton = null;
            public ExpansionButton backGroundBordButton = null;
            public Transform charactersBordTransform = null;
            public Transform backGroundBordTransform = null;
            public Image charactersTabImage = null;
            public Image backGroundTabImage = null;
        }

        /// <summary>
        /// Filled in the inspector; OnClickBordTypeSwitch reads every field.
        /// </summary>
        [SerializeField]
        RearrangingTabData rearrangingTabData = new RearrangingTabData();

        /// <summary>部屋のコントロールクラス</summary>
        RoomControl roomControl = null;

        /// <summary>アニメーションマネージャー</summary>
        AnimationManager animationManager = null;

        /// <summary>配置用レイヤー</summary>
        GameObject roomLayer = null;

        /// <summary>はみ出し表示</summary>
        GameObject outOfRangePrefab = null;

        /// <summary>ボタン選択中</summary>
        bool isSelectTemp = false;

        /// <summary>ビジブルボードアニメーションキー</summary>
        static readonly string VisibleBordAnimationKey = "BordVisible";

        /// <summary>アンビジブルボードアニメーションキー</summary>
        static readonly string UnVisibleBordAnimationKey = "BordUnVisible";

        /// <summary>ショーリセットアニメーションキー</summary>
        static readonly string ShowResetAnimationKey = "ResetButtonShow";

        /// <summary>ハイドリセットアニメーションキー</summary>
        static readonly string HideResetAnimationKey = "ResetButtonHide";
        #region Public Method

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="roomControl">部屋のコントロールクラス</param>
        /// <param name="animationManager">アニメーションマネージャー</param>
        public void Initialize(RoomControl roomControl, AnimationManager animationManager)
        {
            // Kept for OnClickOKButton and CloseDialogueButton, which run later from button
            // listeners.
            this.animationManager = animationManager;
            this.roomControl = roomControl;

            // 配置物の移動を禁止
            this.roomControl.SwhichRearrangObjects(false);

            // Both canvases stay hidden while editing, and CloseDialogueButton switches them back
            // on.
            SingletonMonoBehaviour<DialogueManager>.Instance.SwitchBackCanvas(false);
            SingletonMonoBehaviour<DialogueManager>.Instance.SwichMiddleCanvas(false);

            // The three controls share this one layer as their parent, and CloseDialogueButton
            // destroys it, so whatever they place under it is removed on close.
            roomLayer = Instantiate(roomLayerPrefab, roomControl.RearrangParent);

            // 各クラスの初期化
            charaRearrangingControl.Initialize(roomLayer.transform);
            // All three controls receive the same layer transform, so they must be initialized
            // after it is instantiated.
            friendRearrangingControl.Initialized(roomLayer.transform);
            roomRearrangingControl.Initialized(roomLayer.transform);

            // editSelectTypeTemp is still None here, so this sets SelectType to None, brings the
            // characters board to the front and enables the friend and character controls while
            // disabling the room one.
            OnClickBordTypeSwitch(BordType.Characters);

            // ボタンの追加
            cancelButton.AddListener(() =>
            {
                // Cancel only destroys the room control's resources and closes; none of the save
                // calls made on OK happen.
                roomRearrangingControl.ResouceDestroy();
                CloseDialogueButton();
            });
            okButton.AddListener(OnClickOKButton);
            // The tap sound plays even when the tab is already active, although
            // OnClickBordTypeSwitch then returns early.
            rearrangingTabData.charactersBordButton.AddListener(() =>
            {
                OnClickBordTypeSwitch(BordType.Characters);
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
            });
            rearrangingTabData.backGroundBordButton.AddListener(() =>
            {
                OnClickBordTypeSwitch(BordType.BackGround);
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
            });
            // This listener calls the character control directly; the dialogue tracks no state of
            // its own for it.
            umekichiVisibleButton.AddListener(charaRearrangingControl.OnClickVisibleCharaButton);
            uiVisibleButton.AddListener(OnClickUIVisibleButton);
            resetButton.AddListener(OnClickResetButton);

            // Both subscriptions are made after the initial tab switch, so the first value they
            // observe is None.
            this.SetObservableCharaEdit();
            this.SetObservableResetButtonSprite();
        }

        #endregion

        #region Private Method

        /// <summary>
        /// キャラクタークラス配置制御
        /// </summary>
        void SetObservableCharaEdit()
        {
            // 選択の変更検知
            supporter.SelectType.Skip(1).Subscribe((_) =>
            {
                // Skip(1) drops the value the ReactiveProperty replays when subscribed, so only
                // later changes reach this check. isSelect is true for Chara, Friend and
                // BackGround.
                bool isSelect = supporter.SelectType.Value != RearrangingSystemSupporter.EditSelectType.None;
                // 同じボタンの連打制御
                if (isSelect == isSelectTemp) return;

                // リセットボタンのアニメーション制御
                string animationKey = isSelect ? ShowResetAnimationKey : HideResetAnimationKey;
                // Triggers fire only when the selection goes between None and not-None. For
                // example, None→Chara shows the button, Chara→Friend fires nothing because
                // isSelect stays true, and Friend→None hides it.
                resetButtonAnimator.SetTrigger(animationKey);
                isSelectTemp = isSelect;
            }).AddTo(this);
        }

        /// <summary>
        /// リセットボタンのスプライト制御
        /// </summary>
        void SetObservableResetButtonSprite()
        {
            // 選択タイプの変更検知
            this.ObserveEveryValueChanged(value => supporter.SelectType.Value)
                .Subscribe(value =>
                {
                    // ObserveEveryValueChanged checks the value every frame and emits when it
                    // differs, including once at subscription. Chara and BackGround share sprite 0
                    // and Friend uses sprite 1, so resetButtonSprites needs at least two entries.
                    switch (value)
                    {
                        // とくぼよ
                        case RearrangingSystemSupporter.EditSelectType.Chara:
                            resetButton.ButtonImage.sprite = resetButtonSprites[0];
                            break;
                        // ともだち
                        case RearrangingSystemSupporter.EditSelectType.Friend:
                            resetButton.ButtonImage.sprite = resetButtonSprites[1];
                            break;
                        // へや
                        case RearrangingSystemSupporter.EditSelectType.BackGround:
                            resetButton.ButtonImage.sprite = resetButtonSprites[0];
                            break;
                        // None keeps whatever sprite was last set.
                        default:
                            break;
                    }
                }).AddTo(this);
        }

        /// <summary>
        /// 板タイプ切り替えボタンクリック時
        /// </summary>
        /// <param name="type">板タイプ</param>
        void OnClickBordTypeSwitch(BordType type)
        {
            // Without this guard, pressing the BackGround tab twice would store BackGround into
            // editSelectTypeTemp, and returning to Characters would restore BackGround instead of
            // the earlier selection.
            if (bordType == type) return;

            // Both tabs are dimmed first, and the chosen case then brightens only its own tab.
            rearrangingTabData.charactersTabImage.color = supporter.RearrangingData.canNotSelectTabColor;
            rearrangingTabData.backGroundTabImage.color = supporter.RearrangingData.canNotSelectTabColor;

            switch (type)
            {
                case BordType.Characters:
                    // Restores the selection saved on leaving. For example, with Friend selected,
                    // switching to BackGround stores Friend, and switching back sets Friend again.
                    supporter.SelectType.Value = editSelectTypeTemp;
                    // As the last sibling, this board is drawn over the other in the UI.
                    rearrangingTabData.charactersBordTransform.SetAsLastSibling();
                    rearrangingTabData.charactersTabImage.color = supporter.RearrangingData.canSelectTabColor;
                    friendRearrangingControl.TabChange(true);
                    charaRearrangingControl.TabChange(true);
                    roomRearrangingControl.TapChange(false);
                    break;

                case BordType.BackGround:
                    // The selection must be saved before the next line overwrites it with
                    // BackGround.
                    editSelectTypeTemp = supporter.SelectType.Value;
                    supporter.SelectType.Value = RearrangingSystemSupporter.EditSelectType.BackGround;
                    rearrangingTabData.backGroundBordTransform.SetAsLastSibling();
                    rearrangingTabData.backGroundTabImage.color = supporter.RearrangingData.canSelectTabColor;
                    friendRearrangingControl.TabChange(false);
                    charaRearrangingControl.TabChange(false);
                    roomRearrangingControl.TapChange(true);
                    break;
                default:
                    break;
            }

            // Updated last, so the guard at the top compares against the tab that is now shown.
            bordType = type;
        }

        /// <summary>
        /// UIの表示非表示切替
        /// </summary>
        void OnClickUIVisibleButton()
        {
            // The flag starts true, so the first press hides the board.
            uiVisibleSwich = !uiVisibleSwich;

            // Only the character and friend selection frames follow the toggle; the room control
            // is not told.
            charaRearrangingControl.SetSelectFrameVisible(uiVisibleSwich);
            friendRearrangingControl.SetSelectFrameVisible(uiVisibleSwich);

            string animationKey = uiVisibleSwich ? VisibleBordAnimationKey : UnVisibleBordAnimationKey;
            dialogueVisibleAnimator.SetTrigger(animationKey);

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        /// <summary>
        /// リセットボタンクリック時
        /// </summary>
        void OnClickResetButton()
        {
            // Reset goes to the control that matches the current selection. With None nothing is
            // reset, but the sound still plays.
            switch (supporter.SelectType.Value)
            {
                // キャラクター
                case RearrangingSystemSupporter.EditSelectType.Chara:
                    charaRearrangingControl.ResetPlace();
                    break;
                // ともだち
                case RearrangingSystemSupporter.EditSelectType.Friend:
                    friendRearrangingControl.ResetPlace();
                    break;
                // 部屋
                case RearrangingSystemSupporter.EditSelectType.BackGround:
                    roomRearrangingControl.ResetPlace();
                    break;
                default:
                    break;
            }

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        /// <summary>
        /// 決定ボタンクリック時
        /// </summary>
        void OnClickOKButton()
        {
            // Every control saves before CloseDialogueButton destroys the shared layer that their
            // placed objects sit under.
            friendRearrangingControl.SaveFriendRearranging();
            charaRearrangingControl.SaveCharaRearranging();
            roomRearrangingControl.SaveRoomRearranging();

            CloseDialogueButton();

            // アニメーションを再生成
            animationManager.AnimationRemake();
            // Animations and the room are rebuilt after closing, once room object movement is
            // re-enabled and the layer is gone.
            roomControl.RoomRemake();
        }

        /// <summary>
        /// 配置ダイアログを閉じる
        /// </summary>
        void CloseDialogueButton()
        {
            // Undoes the SwhichRearrangObjects(false) call in Initialize.
            roomControl.SwhichRearrangObjects(true);

            SingletonMonoBehaviour<DialogueManager>.Instance.SwitchBackCanvas(true);
            SingletonMonoBehaviour<DialogueManager>.Instance.SwichMiddleCanvas(true);
            Destroy(roomLayer);
            Destroy(outOfRangePrefab);
            // CloseDialogue comes from DialogueBase and runs after the cleanup above.
            CloseDialogue();
        }
        #endregion
    }
}
