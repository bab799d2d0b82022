/*
 * Boots the game and checks where startup lands. A normal boot reaches the Home menu with the
 * Common scene loaded, while a debug build stops on a GUI list of scenes to start from instead.
 */
using System.Linq;
using TelvaBex;
using TelvaBex.PandaInu;
using PandaInu.Player;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace PandaInu.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void BootReachesHomeWithTheScore()
        {
            Boot();

            Assert.True(SceneManager.GetSceneByName("Common").isLoaded);
            Assert.Equal(DialogueManager.MenuType.Home, DialogueManager.Instance.SelectMenu);
            Assert.Equal("0", Player.Driver.Find("scoreText").GetComponent<TextMeshProUGUI>().text);

            // After the title's loading cycle has faded in, the loading animation covers the screen again.
            WaitUntil(() => !SceneSequencer.Instance.IsLoading);
            TransitionScreen.Instance.StartLoadingAnimation();
            // The animation runs over several frames, so finished is false right after the call
            // and fadeAlpha is 1 once it ends.
            Assert.False(TransitionScreen.Instance.finished);
            WaitUntil(() => TransitionScreen.Instance.finished);
            Assert.Equal(1f, TransitionScreen.Instance.fadeAlpha);
        }

        [Fact]
        public void DebugBuildPicksASceneListInsteadOfTheTitle()
        {
            // Set before loading Boot, because the scene list is chosen while that scene starts.
            Debug.SetDebugBuild(true);
            SceneManager.LoadScene(Scenes.Boot);
            Driver.Wait(1f);

            // The GUI shows the first label, then one entry for each debug list, named after its
            // first scene path.
            Assert.Equal(new[] { "ゲーム開始" }.Concat(Scenes.DebugLists.Select(list => SceneSequencer.ToSceneName(list.ScenePaths[0]))), EngineHost.GUITexts);
            Assert.False(SceneManager.GetSceneByName(Scenes.Home).isLoaded);

            // Picking a list loads its scene together with Common, never Home, and the list leaves
            // the GUI, so other entries such as TestAdmob are gone.
            EngineHost.ClickGUI("TestEvleraScene");
            WaitUntil(() => SceneManager.GetSceneByName("TestEvleraScene").isLoaded);
            Assert.True(SceneManager.GetSceneByName(SceneSequencer.CommonSceneName).isLoaded);
            Assert.False(SceneManager.GetSceneByName(Scenes.Home).isLoaded);
            Assert.DoesNotContain("TestAdmob", EngineHost.GUITexts);
        }
    }
}
