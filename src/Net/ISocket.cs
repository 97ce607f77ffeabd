using System;
using UnityEngine;

namespace XXEngine.Net
{
    /// <summary>
    /// socket接口
    /// </summary>
    public interface ISocket
    {
        /// <summary>
        /// 连接
        /// </summary>
        bool Connect(string ip, int port, Action callBack = null);

        /// <summary>
        /// 断开
        /// </summary>
        void Disconnect();

        /// <summary>
        /// IsConnect
        /// </summary>
        bool IsConnect();

        /// <summary>
        /// SendMessage
        /// </summary>
        void SendMessage(SPacket packet);
    }

    /// <summary>
    /// socket类型
    /// </summary>
    public enum SSocketType
    {
        tcp,
        udp,
    }
}
