/*
 * Checks the shipped localisation table in two ways: through LocalizeRepository, and against every
 * key the sources can ask for. The first test switches the repository's language, then compares
 * the text, culture name and font with the table row and the font asset. The second collects key
 * patterns from the src and player sources and from the IAP item list. It turns numbered patterns
 * into concrete keys and requires each key to exist with Japanese, English and Korean all filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TelvaBex;
using TelvaBex.PandaInu;
using UnityEngine;
using Xunit;

namespace PandaInu.Tests
{
    /// <summary>The shipped localisation table, as the repository reads it and as the code asks it.</summary>
    public class DataTests : GameTest
    {
        private static List<LocalizeTextExcelData> Table()
        {
            // Both tests read the table through Resources, so they see the data as the game loads
            // it, not a copy.
            return Resources.Load<LocalizeTextExcelDataList>("Data/LocalizeTextExcelDataList").list;
        }

        [Fact]
        public void RepositoryGivesEachLanguageAndFallsBackToEnglish()
        {
            Boot();
            var repository = LocalizeRepository.Instance;
            var entry = Table().First(data => data.searchName == "menu_home");
            var fonts = Resources.Load<LocalizeFontData>("Data/LocalizeFontData");
            // If two of the three texts were equal, a wrong language could still give the expected
            // text, so the loop below would prove nothing.
            Assert.Equal(3, new[] { entry.ja, entry.en, entry.ko }.Distinct().Count());

            foreach (var (language, text, culture, font) in new[]
            {
                (SystemLanguage.Japanese, entry.ja, "ja-JP", fonts.ja.name),
                (SystemLanguage.Korean, entry.ko, "ko-KR", fonts.ko.name),
                (SystemLanguage.English, entry.en, "en-US", fonts.en.name),
                ((SystemLanguage)14, entry.en, "en-US", fonts.en.name), // Unity's French, which the stand-in does not name
            })
            {
                // Each pass sets the language before the three queries, so text, culture name and
                // font must all follow the same switch.
                repository.LanguageType = language;
                Assert.Equal(text, repository.GetLocalizeText("menu_home"));
                Assert.Equal(culture, repository.GetCultureName());
                Assert.Equal(font, repository.GetLocalizeTextFont().name);
            }
            // An unknown key gives an empty string rather than null or an exception.
            Assert.Equal(string.Empty, repository.GetLocalizeText("no_such_key"));
        }

        [Fact]
        public void EveryKeyTheCodeAsksForIsInTheTableInThreeLanguages()
        {
            // ToDictionary throws on a repeated searchName, so a duplicate row fails the test
            // here.
            var table = Table().ToDictionary(data => data.searchName);
            // The source folders are found two levels above the resources root.
            var root = Path.GetFullPath(Path.Combine(EngineHost.ResourcesRoot, "..", ".."));
            var storage = Resources.Load<GameDataStorage>("GameData/GameDataStorage");
            int ranks = (int)GameDataStorage.SetFantasyParamRank.Num;
            // The numbers each numbered key runs through, by the key's start.
            var numbers = new Dictionary<string, int[][]>
            {
                ["clothes_data_"] = new[] { Enumerable.Range(1, storage.clothesValidMax).ToArray() },
                ["friend_data_"] = new[] { Enumerable.Range(1, storage.friendValidMax).ToArray() },
                ["story_"] = new[] { Enumerable.Range(1, storage.storyValidMax).ToArray() },
                ["howto_msg_"] = new[] { Enumerable.Range(1, Resources.Load<HowtoSpriteData>("Data/HowtoSpriteData").howtoSprites.Length).ToArray() },
                ["tutorial_msg_"] = new[] { Enumerable.Range(0, Resources.Load<TutorialSpriteData>("Data/TutorialSpriteData").tutorialSprites.Length).ToArray() },
                ["loading_text_"] = new[] { Enumerable.Range(1, 4).ToArray() },
                ["notification_cleaning_"] = new[] { Enumerable.Range(1, 5).ToArray() },
                ["notification_not_started_"] = new[] { Enumerable.Range(1, 5).ToArray() },
                ["fantasy_"] = new[] { Enumerable.Range(1, ranks).ToArray(), Enumerable.Range(1, (int)GameDataStorage.FantasyTextImage.Num / ranks).ToArray() },
            };
            // A hole is any brace pair, such as {0}; its index is never read, and holes are filled
            // left to right.
            var hole = new Regex(@"\{[^}]*\}");
            IEnumerable<string> Expand(string pattern)
            {
                int holes = hole.Matches(pattern).Count;
                if (holes == 0)
                {
                    return new[] { pattern };
                }
                // SingleOrDefault throws if two prefixes match one pattern. The assert fails when
                // no prefix matches, or when the count of ranges differs from the count of holes.
                var ranges = numbers.Where(pair => pattern.StartsWith(pair.Key)).Select(pair => pair.Value).SingleOrDefault();
                Assert.True(ranges != null && ranges.Length == holes, "no numbers known for " + pattern);
                IEnumerable<string> keys = new[] { pattern };
                foreach (var range in ranges)
                {
                    // Each range multiplies the key list, and Replace with count 1 fills only the
                    // first hole left. For example, clothes_data_name_{0} with clothesValidMax 3
                    // gives clothes_data_name_1, _2 and _3. A pattern with two holes and ranges of
                    // 2 and 3 numbers gives 6 keys.
                    keys = keys.SelectMany(key => range.Select(number => hole.Replace(key, number.ToString(), 1)));
                }
                // ToArray runs the lazy chain once, while the closures still see the right range.
                return keys.ToArray();
            }

            string Read(string folder) => string.Join("\n", Directory.GetFiles(Path.Combine(root, folder), "*.cs", SearchOption.AllDirectories).Select(File.ReadAllText));
            // In src, it takes literals passed to GetLocalizeText or string.Format, or assigned to
            // a Key. In player, it takes snake_case literals with at least one underscore, except
            // those after "name = ". The IAP item list adds each item's title, description and
            // note.
            var patterns = Regex.Matches(Read("src"), @"(?:GetLocalizeText\(|string\.Format\(|Key\s*=\s*)@?\$?""([a-z][A-Za-z0-9_{} +]*)""").Select(match => match.Groups[1].Value)
                .Concat(Regex.Matches(Read("player"), @"(?<!name = )""([a-z][a-z0-9]*(?:_[a-z0-9]+)+)""").Select(match => match.Groups[1].Value))
                .Concat(Resources.Load<IAPItemDataList>("Data/IAPItemDataList").list.SelectMany(item => new[] { item.title, item.description, item.note }))
                .ToArray();
            // These two known keys prove the source scan found something; an empty scan would
            // otherwise pass the Empty check below.
            Assert.Contains("clothes_data_name_{0}", patterns);
            Assert.Contains("menu_home", patterns);

            // A key fails if it is absent or if any of its three texts is null or empty; Distinct
            // keeps each failing key once in the report.
            var missing = patterns.SelectMany(Expand).Distinct()
                .Where(key => !table.TryGetValue(key, out var data) || new[] { data.ja, data.en, data.ko }.Any(string.IsNullOrEmpty));
            Assert.Empty(missing);
            foreach (var key in new[] { "notification_open_clothes", "notification_open_friend", "snsTextHome", "snsTextRecord" })
            {
                // These keys have a value formatted into them, so every language must keep the {0}
                // hole.
                Assert.All(new[] { table[key].ja, table[key].en, table[key].ko }, text => Assert.Contains("{0}", text));
            }
        }
    }
}
