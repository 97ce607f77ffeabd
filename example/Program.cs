/*
 * Runs the library without the engine: sets the Assets path and screen size by hand, sets the UI
 * size, prints each row that CSVHelper.Read returns for Config/items, then starts a timer on a
 * Clock GameObject, steps four frames and prints whether its STimer component is gone.
 */
using System;
using System.IO;
using UnityEngine;
using XXEngine;
using XXEngine.UI;

namespace XXEngine.Example
{
    /// <summary>
    /// Plays the engine's part: the Assets folder, the screen and the frames.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
            Screen.SetResolution(1920, 1080, false);

            UiManager.SetSize(new Vector2(1280, 720));
            Console.WriteLine("UI FixedSize: " + UiManager.FixedSize);

            foreach (var row in CSVHelper.Read("Config/items"))
            {
                Console.WriteLine("item " + row.Key + ": " + string.Join(" | ", row.Value));
            }

            var clock = new GameObject("Clock");
            clock.StartTimer(3, left => Console.WriteLine("countdown: " + left));
            for (int frame = 0; frame < 4; frame++)
            {
                // Each Step adds one second of engine time.
                EngineLoop.Step(1f);
            }
            Console.WriteLine("timer cleared: " + (clock.GetComponent<STimer>() == null));
        }
    }
}
