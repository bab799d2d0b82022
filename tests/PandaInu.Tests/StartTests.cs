using System.Linq;
using TelvaBex;
using TelvaBex.PandaInu;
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
        }
    }
}
