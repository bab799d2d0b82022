using System;
using System.IO;
using UnityEngine;

namespace PandaInu.Tests
{
    /// <summary>
    /// Each test starts from an empty engine world with its own save folder.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "panda-test-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            EngineHost.Reset(SaveFolder);
        }

        /// <summary>Runs frames of the given length until the seconds have passed on engine time.</summary>
        protected static void Run(float seconds, float step = 0.05f)
        {
            for (float elapsed = 0f; elapsed < seconds; elapsed += step)
            {
                EngineHost.Frame(step);
            }
        }

        public virtual void Dispose()
        {
            EngineHost.Reset();
        }
    }
}
