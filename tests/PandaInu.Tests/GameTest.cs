using System;
using System.IO;
using System.Reflection;
using System.Threading;
using PandaInu.Player;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PandaInu.Tests
{
    /// <summary>
    /// Boots the game as the player does (Boot, Common, the title scenes), on fixed 1/30 s frames, and
    /// keeps what the game and its services print in Output.
    /// </summary>
    public abstract class GameTest : EngineTest
    {
        protected readonly Driver Driver = new Driver(false) { Print = _ => { } };
        protected readonly StringWriter Output = new StringWriter();
        private readonly TextWriter standardOutput = Console.Out;

        protected GameTest()
        {
            Scenes.Register();
            Console.SetOut(Output);
        }

        public override void Dispose()
        {
            Console.SetOut(standardOutput);
            base.Dispose();
        }

        /// <summary>Loads Boot and runs frames until the Home scene's controls are up.</summary>
        protected void Boot()
        {
            SceneManager.LoadScene(Scenes.Boot);
            WaitUntil(() => Player.Driver.Find("scoreText")?.GetComponent<TMPro.TextMeshProUGUI>().text.Length > 0);
            // Firebase answers its dependency check on a worker thread, as on a phone: wait for it on the wall clock.
            var ready = typeof(TelvaBex.FirebaseAnalyticsTracker).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static);
            SpinWait.SpinUntil(() => (bool)ready.GetValue(null), 5000);
        }

        /// <summary>Runs frames until the condition holds; fails after 30 s of game time.</summary>
        protected void WaitUntil(Func<bool> condition)
        {
            for (int frame = 0; !condition(); frame++)
            {
                if (frame > 900)
                {
                    throw new TimeoutException("condition not met in 30 s of game time");
                }
                Driver.Step();
            }
        }

        /// <summary>Relaunches: the app pauses (saving), the world is emptied, and the game boots again on the same save.</summary>
        protected void Relaunch()
        {
            EngineHost.Pause(true);
            EngineHost.Reset(SaveFolder);
            Boot();
        }
    }
}
