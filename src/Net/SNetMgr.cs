/*
 * Singleton that owns the TCP SSocket. Awake creates it and runs its Update coroutine on this
 * component, and the static methods reach it through Instance. Besides connect, reconnect,
 * disconnect and send, it can set the socket's SocketBlocking flag directly or for a given time,
 * and pass a list of message ids to block.
 */
using System;
using UnityEngine;

namespace XXEngine.Net
{
    public class SNetMgr : UnitySingleton<SNetMgr>
    {
        SSocket _SSocket;
        public static Action<SReadPacket> ReceiveCallBack;
        protected override void Awake()
        {
            base.Awake();
            _SSocket = new SSocket();
            StartCoroutine(_SSocket.Update());
        }
        public static void Init(string httpurl)
        {
        }
        public static void SetBlock(bool state)
        {
           Instance._SSocket.SocketBlocking = state;
        }
        /// <summary>
        /// Turns blocking on immediately and hands Invoke a lambda that turns it off after
        /// delayTime.
        /// </summary>
        public static void SetBlockTime(float delayTime)
        {
            SetBlock(true);
            Instance.gameObject.Invoke(delayTime, () => SetBlock(false));
        }
        public static void AddBlockMesg(Int32[] mesgIds)
        {
            Instance._SSocket.AddBlockMesg(mesgIds);
        }
        /// <summary>
        /// Destroying the singleton's object closes the connection through Disconnect.
        /// </summary>
        protected override void OnDestroy()
        {
            Disconnect();
        }
        public static void Connect(string ip, int port,Action callBack = null)
        {
            Instance._SSocket.Connect(ip, port,callBack);
        }
        public static void ReConnect(Action callBack = null)
        {
            Instance._SSocket.ReConnect(callBack);
        }
        public static void Disconnect()
        {
            Instance._SSocket.Disconnect();
        }
        public static void SendMessage(SPacket packet)
        {
            Instance._SSocket.SendMessage(packet);
        }
    }
}
