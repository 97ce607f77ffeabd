/*
 * A singleton that creates, for a given GameObject, a new child GameObject with the same name and
 * an STimer component, parents it under the singleton's own transform, and returns the STimer.
 */
using UnityEngine;

namespace XXEngine
{
    public class STimerSingle : UnitySingleton<STimerSingle>
    {
        public STimer CreateTimer(GameObject o)
        {
            var t = new GameObject(o.name);
            t.transform.SetParent(transform);
            STimer s = t.AddComponent<STimer>();
            return s;
        }
    }
}
