using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XXEngine.Tests
{
    /// <summary>
    /// Plays the engine's part for the tests: the Assets folder, and the frames.
    /// </summary>
    static class Engine
    {
        [ModuleInitializer]
        internal static void Init()
        {
            Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
        }

        public static int Frame;

        public static void Step(int frames = 1, float seconds = 0.1f)
        {
            for (int i = 0; i < frames; i++, Frame++) EngineLoop.Step(seconds);
        }

        /// <summary>
        /// Steps until the condition holds, for a bounded number of frames.
        /// </summary>
        public static bool StepUntil(Func<bool> done, int maxFrames = 200)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                Step(1, 0.02f);
                System.Threading.Thread.Sleep(10);
            }
            return done();
        }

        public static string Logged(Action action)
        {
            TextWriter old = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(old); }
            return log.ToString();
        }
    }
}
