/*
 * Static registry of components whose GameObjects Clear destroys together before emptying the
 * list; registering the same component twice has no effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XXEngine
{
    public class UnitySingleBuffer
    {
        public static List<Component> SingleBuffer = new List<Component>();

        public static void AddSingle(Component single)
        {
            if(!SingleBuffer.Contains(single))
                SingleBuffer.Add(single);
        }

        public static void Clear()
        {
            foreach (var single in SingleBuffer)
            {
                Log.Debug("single: " + single.gameObject);
                // Destroys the entire GameObject, not just the component, and Unity defers the
                // destruction to the end of the frame.
                Object.Destroy(single.gameObject);
            }
            SingleBuffer.Clear();
        }
    }
}
