/*
 * Opens the game's own dialogues through real taps on named controls and checks DialogueManager's
 * pop-up stack count, top dialogue and menu cache frame by frame. Two of the three tests start
 * from BootToEmptyHome, which leaves the pop-up stack empty. Each test reads state straight after
 * a click, or after Driver.Step, Driver.Wait or WaitUntil has advanced frames, so each assertion
 * pins the state at an exact point in a fade, slide or scene reload.
 */
using TelvaBex.PandaInu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using MenuType = TelvaBex.PandaInu.DialogueManager.MenuType;

namespace PandaInu.Tests
{
    /// <summary>
    /// DialogueManager's pop-up stack and menu cache with the game's own dialogues, opened from the
    /// menu bar and by the Home pop-up queue.
    /// </summary>
    public class DialogueTests : GameTest
    {
        /// <summary>
        /// Read on every use rather than held, so each access sees whatever instance
        /// DialogueManager.Instance holds then, including after the title reloads.
        /// </summary>
        private static DialogueManager Manager => DialogueManager.Instance;

        /// <summary>A tap with no frame run around it, so the state right after the click shows.</summary>
        private static void Click(string name)
        {
            // The control's name is the failure message, so a tap that Tap reports as false names
            // the control it missed.
            Assert.True(PointerDispatcher.Tap(Player.Driver.Find(name)), name);
        }

        private static string SpriteOf(string button)
        {
            // The menu bar shows its selected button by a different sprite, so the sprite name
            // tells which menu is highlighted.
            return Player.Driver.Find(button).GetComponent<Image>().sprite.name;
        }

        /// <summary>Boots and closes the first tutorial that the Home pop-up queue opens.</summary>
        private void BootToEmptyHome()
        {
            Boot();
            WaitUntil(() => Player.Driver.TopPopUp() is TutorialDialogueControl);
            Driver.Run("tap closeButton");
            // The test waits for a count of zero, not just for the tutorial to go, because the
            // tutorial's backdrop also sits on the stack and leaves after its own fade.
            WaitUntil(() => Manager.GetPopUpDialogueCount() == 0);
        }

        [Fact]
        public void PopUpLeavesTheStackAtOnceAndIsDestroyedAfterItsFade()
        {
            // The Home pop-up queue opens the first tutorial over its backdrop: on the stack while it fades in.
            Boot();
            WaitUntil(() => Player.Driver.TopPopUp() is TutorialDialogueControl);
            var tutorial = Manager.GetPopUpTopDialogue();
            // Two entries: the tutorial and the LayoutBackGroundDialogueControl backdrop under it.
            Assert.Equal(2, Manager.GetPopUpDialogueCount());
            Assert.True(tutorial.DialogueCanvasGroup.alpha < 1f);
            // 0.2 s is enough for the fade-in to finish at full alpha and unit scale.
            Driver.Wait(0.2f);
            Assert.Equal(1f, tutorial.DialogueCanvasGroup.alpha);
            Assert.Equal(Vector3.one, tutorial.transform.localScale);

            // Off the stack at the click, destroyed only once faded out.
            Click("closeButton");
            Assert.Equal(1, Manager.GetPopUpDialogueCount());
            Assert.IsType<LayoutBackGroundDialogueControl>(Manager.GetPopUpTopDialogue());
            // One frame later the tutorial still exists and is fading out.
            Driver.Step();
            Assert.True(tutorial != null && tutorial.DialogueCanvasGroup.alpha < 1f);
            Driver.Wait(0.2f);
            // Unity's overloaded equality makes a destroyed object compare equal to null.
            Assert.True(tutorial == null);
            Assert.Equal(0, Manager.GetPopUpDialogueCount());
        }

        [Fact]
        public void MenuBarSlidesMenusInAndOutAndReopensTheCachedMenu()
        {
            BootToEmptyHome();
            var heartCounter = Player.Driver.Find("ScoreBoard").transform;

            Click("shopButton");
            var shop = Manager.GetMenuDialogue(MenuType.ShopMenu);
            Assert.Equal(MenuType.ShopMenu, Manager.SelectMenu);
            // At the click the menu starts 100 units low and fully transparent, with the slide
            // flagged as running.
            Assert.True(Manager.IsAnimation.Value);
            Assert.Equal(-100f, shop.DialogueRectTransform.anchoredPosition.y);
            Assert.Equal(0f, shop.DialogueCanvasGroup.alpha);
            // A second menu asked for during the slide-in is dropped.
            Click("clothesButton");
            Assert.Equal(MenuType.ShopMenu, Manager.SelectMenu);
            Assert.Null(Manager.GetMenuDialogue(MenuType.ClothesMenu));
            Driver.Wait(0.3f);
            Assert.False(Manager.IsAnimation.Value);
            Assert.Equal(0f, shop.DialogueRectTransform.anchoredPosition.y);
            Assert.Equal(1f, shop.DialogueCanvasGroup.alpha);
            Assert.Equal("menu_shop_select", SpriteOf("shopButton"));
            Assert.Equal("menu_home", SpriteOf("homeButton"));
            // The ScoreBoard shrinks to 0.6 while a menu is open, compared to three decimal
            // places.
            Assert.Equal(0.6f, heartCounter.localScale.x, 3);

            Click("homeButton");
            Driver.Wait(0.3f);
            Assert.Equal(MenuType.Home, Manager.SelectMenu);
            // Closing deactivates the menu rather than destroying it, and resets its position to
            // 0.
            Assert.False(shop.gameObject.activeSelf);
            Assert.Equal(0f, shop.DialogueRectTransform.anchoredPosition.y);
            Assert.Equal("menu_shop", SpriteOf("shopButton"));
            Assert.Equal(1f, heartCounter.localScale.x, 3);

            Click("shopButton");
            // The same object comes back from the cache.
            Assert.Same(shop, Manager.GetMenuDialogue(MenuType.ShopMenu));
            Driver.Wait(0.3f);
            Assert.True(shop.gameObject.activeSelf);
            Assert.Equal(0f, shop.DialogueRectTransform.anchoredPosition.y);
            Assert.Equal(1f, shop.DialogueCanvasGroup.alpha);
        }

        [Fact]
        public void AllDialogueCloseDestroysPopUpsAndMenusAndTheNextOpenMakesANewMenu()
        {
            BootToEmptyHome();
            Driver.Run("tap memoButton");
            Driver.Wait(0.3f);
            var memo = Manager.GetMenuDialogue(MenuType.GameMenu);
            Driver.Run("tap languageButton");
            Driver.Wait(0.3f);
            var language = Manager.GetPopUpTopDialogue();
            Driver.Run("tap englishButton");
            Driver.Wait(0.3f);
            var confirm = Manager.GetPopUpTopDialogue();
            Assert.Equal(2, Manager.GetPopUpDialogueCount());

            // Yes closes every dialogue before the title reloads in the new language.
            Click("yesButton");
            Assert.Equal(0, Manager.GetPopUpDialogueCount());
            // The menu cache is emptied at the click.
            Assert.Null(Manager.GetMenuDialogue(MenuType.GameMenu));
            Driver.Step();
            // The dialogues are destroyed one frame after the click.
            Assert.True(memo == null && language == null && confirm == null);

            var menuBar = Object.FindObjectOfType<MultipleButtonsChecker>();
            // The old menu bar being gone and a new one existing shows the title scene has
            // reloaded.
            WaitUntil(() => menuBar == null && Object.FindObjectOfType<MultipleButtonsChecker>() != null);
            Driver.Wait(1f);
            Driver.Run("tap memoButton");
            var newMemo = Manager.GetMenuDialogue(MenuType.GameMenu);
            // The cache was emptied, so this tap builds a new, active memo menu.
            Assert.True(newMemo != null && newMemo.gameObject.activeSelf);
        }
    }
}
