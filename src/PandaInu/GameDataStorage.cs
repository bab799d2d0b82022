/*
 * Central editor-tuned asset of game constants: enums shared across the game (ad boost kinds,
 * add-ons and their states, boost prompts, fantasy text images, production types, fantasy rank)
 * and tunable values for clothes and friend limits, word-ball production, dreams, boosts, ads and
 * default placements. It also links the animation data and fifteen table assets, three variants A
 * to C for each of five table kinds. All values are plain public fields, so values saved on the
 * asset in the Inspector replace the defaults written here. Several times are in seconds, as
 * tooltips and products such as 3 * 60 * 60 show.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/GameDataStorage")]
    public class GameDataStorage : ScriptableObject
    {
        //-----タブ:デフォルト-----

        /// <summary> 広告ブースト種類 </summary>
        public enum AdBoostType
        {
            /// <summary> 広告ブーストしていない </summary>
            None,

            /// <summary> 通常の広告ブースト </summary>
            Normal,

            /// <summary> レアの広告ブースト </summary>
            Rare,
        }

        /// <summary> アドオン </summary>
        public enum AddOn
        {
            RemoveAds,
            WordBallAddition,
            AnimationPack0001,
            AnimationPack0002,
            /// <summary>
            /// Num equals the number of entries before it (4), so it can size per-add-on arrays or
            /// bound loops over them.
            /// </summary>
            Num,
        }

        /// <summary> アドオンの状態 </summary>
        public enum AddOnState
        {
            NotPurchased,
            Purchased,
            Enabled,
            Disabled,
            /// <summary>
            /// Num equals the number of states before it (4).
            /// </summary>
            Num,
        }

        /// <summary> ブーストの勧誘の種類 </summary>
        public enum BoostInducementType
        {
            /// <summary> 勧誘未実施 </summary>
            None,

            /// <summary> 動画リワードでのブースト処理 </summary>
            TypeAD,

            /// <summary> SNSの投稿 </summary>
            SNS,
        }

        #region 変更出来ない固定値の定数
        /// <summary>
        /// Twelve images in three bands of four by rate: Low up to 30%, Middle above 30% up to 60%,
        /// High above 60%. Band starts sit at 0, 4 and 8, which is SetFantasyParamRank's Low 0,
        /// Middle 1, High 2 times 4; for example TextMiddle2 has value 5.
        /// </summary>
        public enum FantasyTextImage
        {
            TextLow1,//発生率<=30%
            TextLow2,
            TextLow3,
            TextLow4,
            TextMiddle1,//发生率>30%<=60%
            TextMiddle2,
            TextMiddle3,
            TextMiddle4,
            TextHigh1,//发生率>60%
            TextHigh2,
            TextHigh3,
            TextHigh4,
            /// <summary>
            /// Num is 12, the count of image entries.
            /// </summary>
            Num,
        }                
        #endregion

        /// <summary> パンダの生産タイプ </summary>
        public enum ProductionType
        {
            ProductionTypeAuto,         //自動
            ProductionTypeTap,          //タップ
            ProductionTypeGrooming,     //ブラシ
            ProductionTypeDream,        //妄想
            ProductionTypeResume,       //放置
            /// <summary>
            /// ProductionTypeNum is 5, the count of production types before it.
            /// </summary>
            ProductionTypeNum,          //個数取得
        }

        /// <summary> 妄想菅発生時の割合決め </summary>
        public enum SetFantasyParamRank
        {
            Low,    //低
            Middle, //中
            High,   //高
            /// <summary>
            /// Num is 3, the count of ranks.
            /// </summary>
            Num,    //個数取得
        }

        #region クローズなパブリック変数
        /// <summary>
        /// With no initializer, clothesLevelMin and friendLevelMin default to 0.
        /// </summary>
        [Tooltip("服の最小レベル")]
        public int clothesLevelMin;
        [Tooltip("服の最大数")]
        public int clothesValidMax = 15;
        [Tooltip("服の最大レベル")]
        public int clothesLevelMax = 300;
        [Tooltip("ともだちの最小レベル")]
        public int friendLevelMin;
        /// <summary>
        /// friendValidMax 15 matches the fifteen entries of friendEffectTable below.
        /// </summary>
        [Tooltip("ともだちの最大数")]
        public int friendValidMax = 15;
        [Tooltip("ともだちの最大レベル")]
        public int friendLevelMax = 100;
        [Tooltip("背景の最大の数")]
        public int roomValidMax = 5;
        [Tooltip("ストーリーの最大数")]
        public int storyValidMax = 15;
        [Tooltip("言玉の最大スタック数")]
        public int wordBallDataMax = 256;
        /// <summary>
        /// 1800 equals 30 minutes when read as seconds; friendLevelUpWait uses the same value.
        /// </summary>
        [Tooltip("服を作るのにかかる時間")]
        public int clothesDeliveryWait = 1800;
        [Tooltip("ともだちのレベルアップ待ち時間")]
        public int friendLevelUpWait = 1800;
        [Tooltip("背景の初期設定値")]
        public int defaultRoomNumber;
        [Tooltip("Excel: 友達効果の「ValidDigit」(少数第n位まで有効)")]
        public int friendEffectRateRoundDigit = 3;
        /// <summary>
        /// 86400 is the number of seconds in one day.
        /// </summary>
        [Tooltip("服選択の放置限界時間")]
        public int clothesLeaveLimitTime = 86400;
        /// <summary>
        /// This interval fits ten times into clothesLevelMax 300 (30, 60, ..., 300), and
        /// friendADBoostCheckLevel 20 fits five times into friendLevelMax 100.
        /// </summary>
        [Tooltip("広告ブーストを表示する服のレベル間隔")]
        public int clothesADBoostCheckLevel = 30;
        [Tooltip("広告ブーストを表示するともだちのレベル間隔")]
        public int friendADBoostCheckLevel = 20;
        #endregion

        //-----タブ:アニメーション-----

        [Tooltip("アニメーション用データ")]
        public AnimationPrefabData animationPrefabData;
        [Tooltip("アニメーションパックのリスト")]
        public AnimationPackDataList animationPackDataList;

        /// <summary>
        /// Five table kinds, each in variants A, B and C; every asset carries its entries as
        /// strings in tableData.
        /// </summary>
        public GameDataTableExcelData autoProductionTableDataA;
        public GameDataTableExcelData autoProductionTableDataB;
        public GameDataTableExcelData autoProductionTableDataC;
        public GameDataTableExcelData tapProductionTableDataA;
        public GameDataTableExcelData tapProductionTableDataB;
        public GameDataTableExcelData tapProductionTableDataC;
        public GameDataTableExcelData clothesLevelUpWordBallTableDataA;
        public GameDataTableExcelData clothesLevelUpWordBallTableDataB;
        public GameDataTableExcelData clothesLevelUpWordBallTableDataC;
        public GameDataTableExcelData friendLevelUpWordBallTableDataA;
        public GameDataTableExcelData friendLevelUpWordBallTableDataB;
        public GameDataTableExcelData friendLevelUpWordBallTableDataC;
        public GameDataTableExcelData friendEffectRateTableDataA;
        public GameDataTableExcelData friendEffectRateTableDataB;
        public GameDataTableExcelData friendEffectRateTableDataC;

        //-----タブ:初期状態-----

        [Tooltip("チュートリアルのタップ回数")]
        public int tutorialTapCount = 15;
        [Tooltip("チュートリアルの言玉切れ回数")]
        public int tutorialWordBallEmptyCount = 13;

        [Tooltip("パンダと犬初期配置")]
        public Vector3 charaDefaultPosition = new Vector3(0, -3.5f, 0f);
        [Tooltip("パンダと犬初期回転")]
        public Vector3 charaDefaultEulerAngle = new Vector3(0f, 0f, 0f);
        [Tooltip("パンダと犬初期スケール")]
        public Vector3 charaDefaultScale = new Vector3(0.5f, 0.5f, 1f);
        [Tooltip("初期状態の梅吉非表示フラグ")]
        public bool defaultChara02Enabled = true;

        //-----タブ:増量-----

        [Tooltip("-1でともだちが設定されていない状態")]
        public int defaultFriendNumber = -1;
        /// <summary>
        /// Three slots, matching installationFriendPlaceNum 3: slot 0 at the centre, slots 1 and 2
        /// at 2.5 units right and left and half a unit lower.
        /// </summary>
        [Tooltip("友達初期配置")]
        public Vector3[] friendDefaultPosition = new Vector3[] {
                new Vector3(0,0f,0f),           //friend1:AutoProduction
                new Vector3(2.5f,-.5f,0f),    //friend2:TapProduction
                new Vector3(-2.5f,-.5f,0f)     //friend3:ClothesLevelUp
            };
        /// <summary>
        /// Same three-slot order as friendDefaultPosition; every slot scales X and Y to 0.4.
        /// </summary>
        [Tooltip("友達初期スケール")]
        public Vector3[] frinedDefaultScale = new Vector3[] {
                new Vector3(0.4f, 0.4f, 0f),    //friend1:AutoProduction
                new Vector3(0.4f, 0.4f, 0f),    //friend2:TapProduction
                new Vector3(0.4f, 0.4f, 0f)     //friend3:ClothesLevelUp
            };
        [Tooltip("友達初期回転")]
        public Vector3[] friendDefaultEulerAngles = new Vector3[] {
                new Vector3(0,0f,0f),           //friend1:AutoProduction
                new Vector3(0,0f,0f),        //friend2:TapProduction
                new Vector3(0f,0f,0f)      //friend3:ClothesLevelUp
            };

        [Tooltip("背景の初期配置")]
        public Vector3 roomDefaultPosition = new Vector3(0, 0, 0);
        [Tooltip("背景の初期回転")]
        public Vector3 roomDefaultEulerAngle = new Vector3(0, 0, 0);
        [Tooltip("背景の初期スケール")]
        public Vector3 roomDefaultScale = new Vector3(1, 1, 1);

        /// <summary>
        /// 1.1 in X and Y makes the room object 10% larger than its texture size.
        /// </summary>
        [Tooltip("背景テクスチャの大きさから見た背景オブジェクトの大きさ")]
        public Vector3 roomOriginScale = new Vector3(1.1f, 1.1f, 1f);
        /// <summary>
        /// Pivot (0.5, 0.5) is the centre of the texture in normalized sprite coordinates.
        /// </summary>
        [Tooltip("背景データ読み込み時の中心点(pivot)")]
        public Vector2 roomTexturePivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// With 90, rotation settles on multiples of 90 degrees; rotationShakeWidth sets how
        /// strongly it is pulled there.
        /// </summary>
        [Tooltip("模様替えで回転させた際にピタッと止まる角度")]
        public float autoSetAngle = 90;
        [Tooltip("ピタッと止まる吸いつきの強さ")]
        public float rotationShakeWidth = 2.5f;

        /// <summary>
        /// Indexed by friend order, entry 0 being the first friend; its fifteen entries cover
        /// friendValidMax 15, and the first three match the slot comments on friendDefaultPosition.
        /// </summary>
        [Tooltip("友達のエフェクトテーブル")]
        public FriendData.Effect[] friendEffectTable = new FriendData.Effect[]
            {
            FriendData.Effect.AutoProduction,           // 1人目
            FriendData.Effect.TapProduction,
            FriendData.Effect.ClothesLevelUp,
            FriendData.Effect.Boost,
            FriendData.Effect.FriendLevelUp,            // 5人目
            FriendData.Effect.ClothesLevelUp,
            FriendData.Effect.Boost,
            FriendData.Effect.FriendLevelUp,
            FriendData.Effect.TapProduction,
            FriendData.Effect.AutoProduction,           // 10人目
            FriendData.Effect.DreamProduction,
            FriendData.Effect.DreamTapAppearRateUp,
            FriendData.Effect.AutoProduction,
            FriendData.Effect.TapProduction,
            FriendData.Effect.Boost,                    // 15人目
            };

        /// <summary>
        /// A percentage, so 120 means 1.2 times the base heart gain; fantasyEffectRate uses the
        /// same scale.
        /// </summary>
        [Tooltip("ブースト時のハート取得倍率の基本値(%)")]
        public float boostEffectRate = 120f;

        [Tooltip("妄想のハート取得倍率の基本値(%)")]
        public float fantasyEffectRate = 120f;

        [Tooltip("妄想の出現倍率の基本値(%)")]
        public float fantasyTapAppearEffectRate = 5f;

        [Tooltip("アプリ内課金 獲得言玉変動率")]
        public float addOnWordBallAdditionRate = 2.0f;

        /// <summary>
        /// The cap, 25 nines, has more digits than long's 19-digit maximum, and a string holds it
        /// as written; tapCountMaxText uses the same value.
        /// </summary>
        [Tooltip("所持言玉カンスト値")]
        public string productionCountMaxText = "9999999999999999999999999";

        [Tooltip("タップカウントカンスト値")]
        public string tapCountMaxText = "9999999999999999999999999";

        [Tooltip("お世話日数カンスト値")]
        public int continueDatesMax = 999;

        [Tooltip("最大言玉生成数")]
        public int activeWordBallMax = 200;

        /// <summary>
        /// The threshold 180 sits 20 below activeWordBallMax 200, the same 20 as
        /// autoGatherWordBallMax.
        /// </summary>
        [Tooltip("言玉自動回収が始まる個数")]
        public int autoGatherWordBallThreshold = 180;

        [Tooltip("言玉自動回収するハートの最大数")]
        public int autoGatherWordBallMax = 20;
        [Tooltip("言玉自動回収するハートの最小数")]
        public int autoGatherWordBallMin = 1;

        /// <summary>
        /// One auto burst of autoWordBallNum 20 balls at 0.05 s each lasts 20 × 0.05 = 1 second.
        /// </summary>
        [Tooltip("自動発生言玉時間")]
        public float autoWordBallInterval = 30.0f;
        [Tooltip("自動発生速度(秒)")]
        public float autoWordBallOneInterval = 0.05f;
        [Tooltip("自動発生言玉数")]
        public int autoWordBallNum = 20;

        /// <summary>
        /// From empty, a stock of 200 refilling 20 per 30-second interval needs 10 intervals, 300
        /// seconds, to fill.
        /// </summary>
        [Tooltip("タップで発生する言玉の最大ストック")]
        public int tapWordBallMax = 200;
        [Tooltip("1タップで出現する最大の言玉数")]
        public int tapWordBallOnceMaxNum = 4;
        [Tooltip("1回で回復する言玉の数")]
        public int tapWordBallRecoveryNum = 20;
        [Tooltip("言玉回復のインターバル(秒)")]
        public float tapWordBallRecoveryTime = 30f;

        /// <summary>
        /// Min 5 and max 6 leave a range of two values for hearts per excitement.
        /// </summary>
        [Tooltip("興奮時のハート出現最小値")]
        public int exciteWordBallNumMin = 5;
        [Tooltip("興奮時のハート出現最大値")]
        public int exciteWordBallNumMax = 6;
        [Tooltip("興奮時のハートが出る間隔")]
        public float excite01Interval = 0.5f;
        [Tooltip("興奮時のハートが出る間隔")]
        public float excite02Interval = 0.2f;

        [Tooltip("妄想の前兆表示時間")]
        public float dreamOmenPreviousTime = 5.0f;
        /// <summary>
        /// The first dream comes 60 to 120 s in; later ones fall 600 to 900 s apart, and each lasts
        /// dreamWaitTime 30 s.
        /// </summary>
        [Tooltip("妄想表示の最初の最小時間")]
        public float dreamFirstAppearTimeMin = 60f;
        [Tooltip("妄想表示の最初の最大時間")]
        public float dreamFirstAppearTimeMax = 120f;
        [Tooltip("妄想表示の最小時間")]
        public float dreamAppearTimeMin = 600f;
        [Tooltip("妄想表示の最大時間")]
        public float dreamAppearTimeMax = 900f;
        [Tooltip("妄想が消えるまでの時間")]
        public float dreamWaitTime = 30f;
        [Tooltip("妄想が発生するまでの言玉数")]
        public int dreamTapAppearWordBallNum = 100;

        [Tooltip("復帰時の言玉取得のレート")]
        public float resumeWordBallRate = 0.8f;
        /// <summary>
        /// 3 * 60 * 60 = 10800 seconds, three hours.
        /// </summary>
        [Tooltip("復帰時に言玉が全回復している時間")]
        public float resumeWordBallRecovery = 3.0f * 60.0f * 60.0f;
        /// <summary>
        /// Range(1, 9) limits Inspector edits to 1–9; the default sits at the top of that range.
        /// </summary>
        [Tooltip("復帰時に転がるハートの割合")]
        [Range(1f, 9f)]
        public float resumeActionRate = 9f;

        [Tooltip("ブースト勧誘時間")]
        public float boostInducementTime = 10f;
        [Tooltip("初回のブースト勧誘時間")]
        public float boostFirstInducementTime = 300f;
        [Tooltip("初回のブースト始まるのに必要なチュートリアルカウント")]
        public float boostFirstInducementTutorialCount = 4;
        [Tooltip("初回のブースト始まるのに必要なハート切れカウント")]
        public float boostFirstInducementHeartEmptyCount = 30;
        [Tooltip("ブースト勧誘の急かす時間")]
        public float boostInducementHurryUpTime = 7f;
        /// <summary>
        /// 290 is 10 below boostFirstInducementTime 300, as boostInducementHurryUpTime 7 is 3 below
        /// boostInducementTime 10.
        /// </summary>
        [Tooltip("初回のブースト勧誘の急かす時間")]
        public float boostFirstInducementHurryUpTime = 290f;
        [Tooltip("ブースト時間")]
        public float boostTime = 30f;

        /// <summary>
        /// 60 * 5 = 300 s; the fields below work out to 3600, 180 and 300 s.
        /// </summary>
        [Tooltip("初回の動画リワード表示時間")]
        public float adRewardBoostFirstTime = (60.0f * 5);
        [Tooltip("動画リワードの表示間隔")]
        public float adRewardBoostShowTime = (60.0f * 60.0f);
        [Tooltip("動画リワードのブースト開始時間")]
        public float adRewardBoostTime = 60.0f * 3;
        [Tooltip("動画リワードのブースト開始時間")]
        public float adRewardRareBoostTime = 60.0f * 5;
        /// <summary>
        /// rareBoostCount defaults to 4.
        /// </summary>
        [Tooltip("動画リワードのレアブースト出現頻度")]
        public int rareBoostCount = 4;

        [Tooltip("インタースティシャルを表示するまでのカウント")]
        public int interstitialCountMax = 5;

        [Tooltip("ともだちの設置カウント")]
        public int installationFriendPlaceNum = 3;

        [Tooltip("計算用の桁")]
        public int growthCurveDigit = 100;
        //--------------------
    }
}
