/*
 * Checks code that needs no booted scene: the encrypted save round trip, the comma and unit number
 * formats, whole-day counting, and the scene-load progress tracker.
 */
using TelvaBex;
using TelvaBex.PandaInu;
using Xunit;
using BigInteger = System.Numerics.BigInteger;
using Utility = TelvaBex.PandaInu.Utility;

namespace PandaInu.Tests
{
    public class SaveAndUtilityTests : EngineTest
    {
        [Fact]
        public void EncryptedSaveRoundTripsAndNeedsItsPassword()
        {
            // The 15-digit production is stored as a string.
            var saveData = new SaveData { currentHoldProduction = "123456789012345", showedTutorialIndex = 3, languageType = "English" };
            saveData.storyData.Add(new StoryData());

            // ToEncryptString hands back through out the password that FromEncryptString needs.
            string encrypted = saveData.ToEncryptString(out string password);
            SaveData loaded = SaveData.FromEncryptString(encrypted, password);

            // The plain value must not appear in the encrypted text.
            Assert.DoesNotContain("123456789012345", encrypted);
            Assert.Equal("123456789012345", loaded.currentHoldProduction);
            Assert.Equal(3, loaded.showedTutorialIndex);
            Assert.Equal("English", loaded.languageType);
            Assert.Single(loaded.storyData);
            // Loading with a different password must throw.
            Assert.ThrowsAny<System.Exception>(() => SaveData.FromEncryptString(encrypted, "0000000000000000"));
        }

        [Fact]
        public void CommaValueGroupsThousands()
        {
            Assert.Equal("0", Utility.ToCommaValueStr(0));
            // Digits are grouped in threes from the right.
            Assert.Equal("1,234,567,890,123", Utility.ToCommaValueStr(BigInteger.Parse("1234567890123")));
        }

        [Fact]
        public void UnitValueShowsTheTopTwoUnitsExactly()
        {
            // Values under 10000 are shown plainly.
            Assert.Equal("9999", Utility.ToUnitValueString(9999));
            // The part below 万 is padded to four digits: 10049 becomes 1万 followed by 0049.
            Assert.Equal("1万0049", Utility.ToUnitValueString(10049));
            // 1234567890 is 12億 3456万 7890; only the first eight characters, the top two units,
            // are compared.
            Assert.Equal("12億3456万", Utility.ToUnitValueString(BigInteger.Parse("1234567890")).Substring(0, 8));
        }

        [Fact]
        public void ElapsedDaysCountWholeDaysBetweenTheDates()
        {
            var now = new System.DateTime(2026, 3, 10, 9, 0, 0);
            // A gap of exactly three days counts 3.
            Assert.Equal(3, Utility.GetElapsedDays(now, now.AddDays(-3)));
            // A gap of 23 hours counts 0, because partial days are not counted.
            Assert.Equal(0, Utility.GetElapsedDays(now, now.AddHours(-23)));
        }

        [Fact]
        public void LoadTrackerAveragesRegisteredScenesAndKeepsLoadTimes()
        {
            var tracker = new SceneLoadTracker();
            // An empty tracker reports progress 0, and a scene it doesn't know has a load time of
            // -1.
            Assert.Equal(0f, tracker.GetTotalProgress());
            Assert.Equal(-1, tracker.GetLoadTime("Home"));

            tracker.InitProgress("Home");
            tracker.InitProgress("Room");
            tracker.StartLoad("Home");
            tracker.UpdateProgress(0.9f);
            tracker.StopLoad();

            // Two scenes are registered, Home at 0.9 and Room at 0, so the total is their average,
            // 0.45.
            Assert.Equal(0.45f, tracker.GetTotalProgress(), 3);
            Assert.Equal(0f, tracker.GetProgress("Room"));
            // StopLoad records a load time for Home.
            Assert.True(tracker.GetLoadTime("Home") >= 0);
            Assert.StartsWith("LoadScene: 'Home'", tracker.GetLog());
        }
    }
}
