/*
 * Singleton that owns one SSocket for UDP traffic. Awake creates the socket, sets its receive
 * buffer limit and runs its Update coroutine on this component. The static methods reach the
 * socket through Instance, and destroying the object disconnects it.
 */
using System;
using System.Net.Sockets;
using UnityEngine;
namespace XXEngine.Net
{
    public class SUdpNetMgr : UnitySingleton<SUdpNetMgr>
    {
        SSocket _SSocket;
        public static Action<SReadPacket> ReceiveCallBack;
        protected override void Awake()
        {
            base.Awake();
            _SSocket = new SSocket();
            // 60 stays the limit until SetRecvBufferLimit replaces it.
            _SSocket.RecevBufferLimit = 60;
            StartCoroutine(_SSocket.Update());
        }
        public static void Init()
        {
            
        }
        protected override void OnDestroy()
        {
            Disconnect();
        }
        public static void Connect(string ip, int port)
        {
             // Connects through UDPConnect, unlike SNetMgr, which uses Connect on its own socket.
             Instance._SSocket.UDPConnect(ip, port);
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
        public static void SetRecvBufferLimit(int cnt)
        {
            Instance._SSocket.RecevBufferLimit = cnt;
        }


    }
}
