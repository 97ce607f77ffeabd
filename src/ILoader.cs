/*
 * Internal contract for loading a Unity asset by resource name, plus Debugger.
 */
using UnityEngine;

namespace XXEngine
{
    internal interface ILoader
    {
        void Debugger();
        
        UnityEngine.Object LoadAsset(string resName);
    }
}
