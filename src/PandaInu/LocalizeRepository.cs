/*
 * Holds the current language and turns it into a culture name, a localized text, a TextMeshPro
 * font or a font material. Awake builds a dictionary from the serialized text list, keyed by each
 * row's searchName. GetLocalizeText looks a key up there and returns the column for the current
 * language. The language is saved to SaveData as the enum's name and parsed back on load. In every
 * switch, any language other than Japanese or Korean uses the English branch.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using static TelvaBex.PandaInu.LocalizeFontData;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// 言語切り替えリポジトリ
    /// </summary>
    public class LocalizeRepository : SingletonMonoBehaviour<LocalizeRepository>
    {
        private static readonly string JapaneseCultureName = "ja-JP";
        private static readonly string EnglishCultureName = "en-US";
        private static readonly string KoreanCultureName = "ko-KR";

        [SerializeField] private LocalizeTextExcelDataList localizeTextExcelDataList = default;
        [SerializeField] private LocalizeFontData localizeFontData = default;

        /// <summary>
        /// Starts as Japanese unless the inspector or LocalizeRepositoryLoad sets it. Only
        /// Japanese, Korean and English have their own data.
        /// </summary>
        [SerializeField] private SystemLanguage languageType = SystemLanguage.Japanese;
        public SystemLanguage LanguageType
        {
            get => languageType;
            set => languageType = value;
        }

        /// <summary>
        /// Filled in Initialize during Awake, with one entry per row of localizeTextExcelDataList.
        /// </summary>
        private Dictionary<string, LocalizeTextExcelData> localizeTextDictionary;

        public void LocalizeRepositoryLoad(SaveData saveData)
        {
            // A null, empty or unrecognized stored name fails the parse and falls back to
            // Japanese, not to the English default used by the getters.
            LanguageType = System.Enum.TryParse(saveData.languageType, out SystemLanguage saved) ? saved : SystemLanguage.Japanese;
        }
        public void LocalizeRepositorySave(SaveData saveData)
        {
            // Stores the enum name, for example "Korean", which LocalizeRepositoryLoad parses back
            // into the same value.
            saveData.languageType = LanguageType.ToString();
        }

        /// <summary>
        /// CultureInfo用の文章を取得
        /// </summary>
        public string GetCultureName()
        {
            switch (languageType)
            {
                // default shares the English case, so a language such as SystemLanguage.French
                // returns "en-US".
                default:
                case SystemLanguage.English:
                    return EnglishCultureName;
                case SystemLanguage.Japanese:
                    return JapaneseCultureName;
                case SystemLanguage.Korean:
                    return KoreanCultureName;
            }
        }

        /// <summary>
        /// Excelに設定したテキストデータを取得
        /// </summary>
        public string GetLocalizeText(string key)
        {
            // A missing key logs an error and yields an empty string instead of throwing, so the
            // UI shows blank text.
            if (!KeyCheckLocalizeText(localizeTextDictionary, key))
            {
                return string.Empty;
            }

            // The key is known to be present here, so the indexer cannot throw.
            var localizeTextData = localizeTextDictionary[key];
            switch (languageType)
            {
                default:
                case SystemLanguage.English:
                    return localizeTextData.en;
                case SystemLanguage.Japanese:
                    return localizeTextData.ja;
                case SystemLanguage.Korean:
                    return localizeTextData.ko;
            }
        }

        /// <summary>
        /// 設定した言語のフォントを取得
        /// </summary>
        public TMP_FontAsset GetLocalizeTextFont()
        {
            switch (languageType)
            {
                default:
                case SystemLanguage.English:
                    return localizeFontData.en;
                case SystemLanguage.Japanese:
                    return localizeFontData.ja;
                case SystemLanguage.Korean:
                    return localizeFontData.ko;
            }
        }

        /// <summary>
        /// 設定した言語のマテリアルを取得
        /// </summary>
        public Material GetLocalizeTextFontMaterial(FontMaterialType fontMaterial)
        {
            // The outer switch picks the language's material array. The inner switch picks an
            // index: Default gives 0 and OutLineWhite gives 1. Any other FontMaterialType also
            // falls to 0, so each array needs at least two entries.
            switch (languageType)
            {
                default:
                case SystemLanguage.English:
                    switch (fontMaterial)
                    {
                        default:
                        case FontMaterialType.Default:
                            return localizeFontData.en_material[0];
                        case FontMaterialType.OutLineWhite:
                            return localizeFontData.en_material[1];
                    }
                case SystemLanguage.Japanese:
                    switch (fontMaterial)
                    {
                        default:
                        case FontMaterialType.Default:
                            return localizeFontData.ja_material[0];
                        case FontMaterialType.OutLineWhite:
                            return localizeFontData.ja_material[1];
                    }
                case SystemLanguage.Korean:
                    switch (fontMaterial)
                    {
                        default:
                        case FontMaterialType.Default:
                            return localizeFontData.ko_material[0];
                        case FontMaterialType.OutLineWhite:
                            return localizeFontData.ko_material[1];
                    }
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // Runs after the base Awake, so the dictionary is filled before Awake returns.
            Initialize();
        }

        /// <summary>
        /// Returns true when the key exists. Otherwise it logs the key and returns false.
        /// </summary>
        private bool KeyCheckLocalizeText(Dictionary<string, LocalizeTextExcelData> dic, string key)
        {
            if (dic.ContainsKey(key))
            {
                return true;
            }

            Debug.LogErrorFormat("not found dictionary key = [{0}]", key);
            return false;
        }

        /// <summary>
        /// 言語切り替えExcelの読み込み
        /// </summary>
        private void Initialize()
        {
            // An existing dictionary is kept, not replaced.
            if (localizeTextDictionary == null)
            {
                localizeTextDictionary = new Dictionary<string, LocalizeTextExcelData>();
            }

            for (int i = 0; i < localizeTextExcelDataList.list.Count; i++)
            {
                var excelData = localizeTextExcelDataList.list[i];
                // Dictionary.Add throws if two rows share a searchName, or if a row's key is
                // already in a dictionary that was filled before.
                localizeTextDictionary.Add(excelData.searchName, excelData);
            }
        }
    }
}
