using System.IO;
using Kakera;
using TelvaBex.PandaInu;
using TMPro;
using UnityEngine;
using Xunit;
using FantasyState = TelvaBex.PandaInu.FantasyStateControl.FantasyState;

namespace PandaInu.Tests
{
    /// <summary>Slips that gave wrong results in the jobs (issue 11), each shown through the game's own flow.</summary>
    public class SlipTests : GameTest
    {
        /// <summary>Boots and closes the first tutorial step, leaving Home free for taps.</summary>
        private void BootPastTutorial()
        {
            Boot();
            WaitUntil(() => Player.Driver.TopPopUp() != null);
            Driver.Run("tap closeButton");
            Driver.Wait(0.5f);
        }

        /// <summary>Opens the layout editor from the memo menu on its background tab.</summary>
        private void OpenRoomLayout()
        {
            BootPastTutorial();
            Driver.Run("tap memoButton");
            Driver.Run("tap layoutButton");
            Driver.Run("tap backGroundTabButton");
        }

        [Fact]
        public void EmptyTapWithFullDreamRateStartsTheDream()
        {
            BootPastTutorial();
            GameData.Instance.Storage.fantasyTapAppearEffectRate = 100;
            GameRulesData.Instance.TapWordBallRemainNum = 0;
            GameRulesData.Instance.TapWordBallCountForDream = GameData.Instance.Storage.dreamTapAppearWordBallNum;
            var fantasy = Object.FindObjectOfType<FantasyStateControl>();
            Assert.Equal(FantasyState.WaitAppear, fantasy.GetDreamState());

            Driver.Run("tap charaTapArea");

            WaitUntil(() => fantasy.GetDreamState() != FantasyState.WaitAppear);
            Assert.Equal(FantasyState.Omen, fantasy.GetDreamState());
        }

        [Fact]
        public void EmptyHeartTutorialWaitsForItsEmptyTaps()
        {
            BootPastTutorial();
            GameData.Instance.ShowedTutorialIndex = 3;
            Driver.Wait(1f);
            Assert.Null(Player.Driver.TopPopUp());

            GameData.Instance.WordBallEmptyCount = GameData.Instance.Storage.tutorialWordBallEmptyCount + 1;
            WaitUntil(() => Player.Driver.TopPopUp() is TutorialDialogueControl);
        }

        [Fact]
        public void TwistAcrossHalfTurnKeepsTheRoomAngle()
        {
            OpenRoomLayout();
            // The fingers' line starts at -180 degrees; 380 degrees in ten frames crosses +-180 once, on the last move.
            Driver.Run("twist 380");

            Assert.InRange(Object.FindObjectOfType<RoomPoint>().transform.eulerAngles.z, 300f, 340f);
        }

        [Fact]
        public void ChosenLanguageSurvivesARelaunch()
        {
            Boot();
            LocalizeRepository.Instance.LanguageType = SystemLanguage.English;
            Relaunch();

            Assert.Equal(SystemLanguage.English, LocalizeRepository.Instance.LanguageType);
            Assert.Equal("Home", Player.Driver.Find("homeButtonLabel").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void RestoredBoostShowsItsEffect()
        {
            Boot();
            GameRulesData.Instance.BoostStart();
            Relaunch();
            Driver.Wait(0.5f);

            Assert.True(GameRulesData.Instance.IsActiveBoost.Value);
            Assert.Contains(Player.Driver.ActiveObjects(), gameObject => gameObject.name == "BoostEffect(Clone)");
        }

        [Fact]
        public void PhotoThatFailsToLoadFreesTheRoomPickerAndKeepsTheLastPhoto()
        {
            OpenRoomLayout();
            string loaded = Path.Combine(SaveFolder, "room1.png");
            File.WriteAllBytes(loaded, new byte[] { 1 });
            Driver.Run("tap cameraRollButton");
            Assert.True(Unimgpicker.Answer(loaded));
            Driver.Wait(0.2f);
            var shown = Player.Driver.Find("roomSprite").GetComponent<SpriteRenderer>().sprite;
            Assert.Equal("room1", shown.texture.name);

            Driver.Run("tap cameraRollButton");
            // The file exists, but its "#" cuts the file URI the loader builds, so the load fails.
            string photo = Path.Combine(SaveFolder, "room#1.png");
            File.WriteAllBytes(photo, new byte[] { 1 });

            Assert.True(GameData.Instance.IsLoadRoomTexture);
            Assert.True(Unimgpicker.Answer(photo));
            Driver.Wait(0.2f);
            Assert.False(GameData.Instance.IsLoadRoomTexture);
            // The photo loaded before is still shown, and OK keeps it with its file.
            Assert.True(shown != null);
            Driver.Run("tap okButton");
            Assert.Equal("file://" + loaded, GameData.Instance.RoomTextureFilePath);
        }
    }
}
