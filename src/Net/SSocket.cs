/*
 * Maintains one client connection, TCP or UDP, that queues outgoing packets and splits the
 * incoming byte stream into whole packets. Connect or UDPConnect resolve the host, open the socket
 * and start ReciveAsyn. ReciveAsyn re-arms itself after each read and, under the _receiveList
 * lock, cuts complete packets from _receiveCache. Those packets go into the normal list or, for
 * ids registered through AddBlockMesg, into the held-back list. The caller must run the Update
 * coroutine: each frame while connected it sends at most one queued packet and hands at most one
 * packet from each receive list to the SNetMgr or SUdpNetMgr callback. Disconnect closes the
 * socket and empties every queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Net;
using System.Linq;
using System.Net.Sockets;


namespace XXEngine.Net
{
    /// <summary>
    /// 客户端socket
    /// </summary>
    public class SSocket : ISocket
    {
        /// <summary>
        /// Replaced on each Connect or UDPConnect; the receive callback reads this field when it
        /// runs, so it uses whichever socket is current at that moment.
        /// </summary>
        Socket _socket;
        /// <summary>
        /// Keeps the last host and port for ReConnect, and the IsConnect flag that gates all work
        /// in Update.
        /// </summary>
        SConnectInfo _connectInfo;
        /// <summary>
        /// Resolved endpoint: TCP connects to it once, while UDP passes it to SendTo for every
        /// datagram.
        /// </summary>
        IPEndPoint _remoteIp;

        // 发送协议缓存集合
        List<SWritePacket> _sendList = new List<SWritePacket>();

        // 均衡分发程序缓存 协议集合
        List<SReadPacket> _receiveList = new List<SReadPacket>();

        // 接收BUFF缓存 协议集合
        List<SReadPacket> _receiveBlockList = new List<SReadPacket>();

        // 是否阻塞 接收socket
        public bool SocketBlocking = false;

        // 添加阻塞协议id 列表
        List<int> _blockMesgIds = new List<int>();

        /// <summary>
        /// Bytes received but not yet cut into whole packets; guarded by the _receiveList lock in
        /// ReciveAsyn and Clear, and emptied on each successful TCP connect.
        /// </summary>
        List<byte> _receiveCache = new List<byte>();

        /// <summary>
        /// Chooses Send or SendTo, and which manager's ReceiveCallBack gets packets; UDPConnect
        /// sets it to udp and ReConnect branches on it.
        /// </summary>
        SSocketType _socketType = SSocketType.tcp;

        /// <summary>
        /// Cap on the normal receive list only; past it the oldest packet is dropped, e.g. the
        /// 10000th arrival evicts the first. The held-back list has no cap.
        /// </summary>
        public int RecevBufferLimit = 9999;

        public SSocket() {
            _connectInfo = new SConnectInfo();
        }

        // 连接服务器 
        public bool Connect(string ip, int port, Action callBack) {
            // A live connection is closed first, which also empties every queue through Clear.
            if (_connectInfo.IsConnect)
                Disconnect();

            // Only an empty host string is rejected here; other bad hosts fail at DNS resolution
            // below.
            if (ip.Length <= 0) {
                Log.Error("SSocket: Connect arge is error...");
                return false;
            }

            _connectInfo.Ip = ip;
            _connectInfo.Port = port;

            IPAddress[] addressList = null;
            try {
                addressList = Dns.GetHostAddresses(ip);
            } catch (Exception) {
                Log.Error("SSocket: Connect DNS Error...");
                return false;
            }

            // The first resolved address is the one used.
            _remoteIp = new IPEndPoint(addressList[0], port);

            // 初始化 tcp socket
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // 异步连接
            try {
                Log.Critical("SSocket: Begin connect to server:" + ip + " port:" + port);
                // Stays false until OnConnectComplete sees success, so Update neither sends nor
                // dispatches during the handshake.
                _connectInfo.IsConnect = false;

                SocketAsyncEventArgs e = new SocketAsyncEventArgs();
                e.RemoteEndPoint = _remoteIp;

                // The caller's callback runs after OnConnectComplete on both success and failure,
                // so it has to check IsConnect itself.
                e.Completed += (sender, e2) => {
                    OnConnectComplete(sender, e2);
                    if (callBack != null) {
                        callBack(); // 异步连接回调
                    }
                };

                // 同步完成时不会触发Completed
                if (!_socket.ConnectAsync(e)) {
                    OnConnectComplete(_socket, e);
                    if (callBack != null) callBack();
                }
            } catch (Exception) {
                return false;
            }
            // True only means the attempt started; the outcome arrives later through
            // OnConnectComplete and the callback.
            return true;
        }

        /// <summary>
        /// Runs on the socket's completion thread, or inline when ConnectAsync finished
        /// synchronously; on success it drops leftover bytes and starts the receive loop.
        /// </summary>
        void OnConnectComplete(object sender, SocketAsyncEventArgs e) {
            if (e.SocketError == SocketError.Success) {
                Log.Critical("SSocket:创建异步连接成功...");
                _connectInfo.IsConnect = true;
                _receiveCache.Clear();
                ReciveAsyn();
            } else {
                Log.Error("SSocket:创建异步连接失败...");
            }
        }

        /// <summary>
        /// UDP has no handshake, so the connection counts as up as soon as the local bind succeeds
        /// and the receive loop starts; there is no callback here.
        /// </summary>
        public bool UDPConnect(string ip, int port) {
            // Set before the DNS step, so the type is already udp even if this call then fails.
            _socketType = SSocketType.udp;
            if (_connectInfo.IsConnect)
                Disconnect();

            _connectInfo.Ip = ip;
            _connectInfo.Port = port;

            IPAddress[] addressList = null;
            try {
                addressList = Dns.GetHostAddresses(_connectInfo.Ip);
            } catch (Exception) {
                Log.Error("SSocket: Connect DNS Error...");
                return false;
            }

            _remoteIp = new IPEndPoint(addressList[0], port);
            try {
                _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                _socket.Bind(new IPEndPoint(IPAddress.Any, 0)); // 接收前须绑定本地端口
                Log.Debug("UDPConnect:" + _remoteIp);
                _connectInfo.IsConnect = true;
                ReciveAsyn();
            } catch (Exception e) {
                Log.Error("UDPConnect Is Error..." + e);
                _connectInfo.IsConnect = false;
                return false;
            }

            return true;
        }

        // 异步数据接收
        public void ReciveAsyn() {
            // A fresh 1024-byte buffer per read; a packet longer than that is assembled across
            // several reads in _receiveCache.
            byte[] data = new byte[1024];
            try {
                // 异步消息读取（为什么用异步读取：因为同步读取是阻塞环境，不能往下执行，后面写的逻辑就不会执行了）
                _socket.BeginReceive(data, 0, data.Length, SocketFlags.None, asyncResult => {
                    int length;
                    try {
                        length = _socket.EndReceive(asyncResult); // 获取接收数据长度
                    } catch (Exception) {
                        return; // socket已关闭
                    }

                    // 服务器关闭了连接
                    if (length <= 0 && _socketType == SSocketType.tcp)
                        return;

                    // For UDP a zero-length datagram reaches here, adds nothing, and the loop
                    // still re-arms below.
                    byte[] tempData = new byte[length];
                    // 把接收到缓存中的数据读取出来
                    Array.Copy(data, 0, tempData, 0, length);
                    // Locked on _receiveList because ReceiveHandlerThread takes items from the
                    // same lists on the main thread.
                    lock (_receiveList) {
                        _receiveCache.AddRange(tempData);

                        //黏包拆包的处理
                        while (true) {
                            // 先检测一下缓存中够不够读一个长度
                            if (_receiveCache.Count < SPacket.PACKET_HEAD) {
                                break;
                            }

                            // 检测是否够读一个完整body
                            // 先获取包的长度
                            byte[] lenData = _receiveCache.GetRange(SPacket.PACKET_VER, SPacket.PACKET_LEN).ToArray();
                            // The big-endian length field sits after PACKET_VER bytes and counts
                            // the whole packet from offset 0. E.g. with 30 bytes cached and a
                            // field of 20, one 20-byte packet is cut and 10 bytes wait for the
                            // next pass.
                            int allLen = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(lenData, 0));

                            // 包长度至少要包含长度字段本身，否则数据已错乱
                            if (allLen < SPacket.PACKET_VER + SPacket.PACKET_LEN) {
                                // Without clearing, the next read would meet the same bad header
                                // again and stop at it on every pass.
                                Log.Error("ReciveAsyn: invalid packet length " + allLen);
                                _receiveCache.Clear();
                                break;
                            }

                            // 检测缓存中的数据够不够读一个body的数据。
                            if (_receiveCache.Count < allLen) {
                                // A partial packet stays in the cache until later reads complete
                                // it.
                                break;
                            }

                            // 从缓存中读取出一个完整的数据
                            try {
                                byte[] datas = _receiveCache.GetRange(0, allLen).ToArray();

                                // 把datas封装成ReadPacket
                                SReadPacket readPk = new SReadPacket(datas);

                                // Ids registered through AddBlockMesg go to the held-back list,
                                // which ReceiveHandlerThread releases only while SocketBlocking is
                                // false.
                                if (_blockMesgIds.Contains(readPk.MesgId)) {
                                    _receiveBlockList.Add(readPk);
                                } else {
                                    _receiveList.Add(readPk);
                                    if (_receiveList.Count > RecevBufferLimit)
                                        _receiveList.RemoveAt(0);
                                }

                                Log.Critical(string.Format(">>>收到协议【{0}】 -- BodyLen:{1}", readPk.MesgId, readPk.Body.Length));
                            } catch (Exception e) {
                                // A packet that fails to parse is logged and skipped; its bytes
                                // are still removed below so the loop moves on.
                                Log.Error(e);
                            }

                            // 从缓存中移除一个数据
                            _receiveCache.RemoveRange(0, allLen);
                        }
                    }

                    // 一直接收、
                    ReciveAsyn();
                }, null);
            } catch (Exception e) {
                Log.Error("ReciveAsyn: " + e);
                // Errors starting a read are logged and rethrown to whoever called ReciveAsyn.
                throw;
            }
        }

        /// <summary>
        /// Never ends on its own, so the owner must stop it. Each frame it does at most one send
        /// and two dispatches, which ties throughput to the frame rate.
        /// </summary>
        public IEnumerator Update() {
            while (true) {
                if (_connectInfo.IsConnect) {
                    SendHandlerThread();
                    ReceiveHandlerThread();
                }
                yield return new WaitForEndOfFrame();
            }
        }

        // 发送
        void SendHandlerThread() {
            // Takes the oldest queued packet; with many queued, only one leaves per frame.
            SWritePacket pk = null;
            if (_sendList.Count > 0) {
                pk = _sendList[0];
                _sendList.Remove(pk);
            }
            if (pk == null) return;

            try {
                if (_socketType == SSocketType.tcp) {
                    // Blocking send on the calling thread; a failure is logged and the packet is
                    // dropped, not requeued.
                    _socket.Send(pk.PacketBytes);
                } else {
                    _socket.SendTo(pk.PacketBytes, _remoteIp);
                }

                Log.Critical(string.Format("<<<发送协议【{0}】 -- Packet Length:{1}", pk.MesgId, pk.PacketBytes.Length));
            } catch (Exception e) {
                Log.Error("SSocket SendHandlerThread is error..." + e);
            }
        }

        // 添加阻塞列表
        public void AddBlockMesg(int[] blockMesgIds) {
            // Ids are appended even if already present; Contains in ReciveAsyn treats duplicates
            // the same.
            foreach (var mesgId in blockMesgIds) {
                _blockMesgIds.Add(mesgId);
            }
        }

        // 接受并且均衡分发
        void ReceiveHandlerThread() {
            // The callbacks run while this lock is held, so packet parsing on the receive thread
            // waits until they return.
            lock (_receiveList) {
                SReadPacket readPk = null;
                if (_receiveList.Count > 0) {   // 均衡分发
                    readPk = _receiveList[0];
                    _receiveList.Remove(readPk);
                    if (_socketType == SSocketType.tcp) {
                        if (SNetMgr.ReceiveCallBack != null)
                            SNetMgr.ReceiveCallBack(readPk);
                    }

                    if (_socketType == SSocketType.udp) {
                        if (SUdpNetMgr.ReceiveCallBack != null)
                            SUdpNetMgr.ReceiveCallBack(readPk);
                    }
                }

                // 是否阻塞缓存
                if (_receiveBlockList.Count > 0 && !SocketBlocking) {
                    // Held-back packets leave one per frame, only while SocketBlocking is false;
                    // they keep their own order but can reach the callback after later normal
                    // packets.
                    readPk = _receiveBlockList[0];
                    _receiveBlockList.Remove(readPk);
                    Log.Critical("剩余阻塞协议数量：" + _receiveBlockList.Count);

                    if (_socketType == SSocketType.tcp) {
                        if (SNetMgr.ReceiveCallBack != null)
                            SNetMgr.ReceiveCallBack(readPk);
                    }

                    if (_socketType == SSocketType.udp) {
                        if (SUdpNetMgr.ReceiveCallBack != null)
                            SUdpNetMgr.ReceiveCallBack(readPk);
                    }
                }
            }
        }

        // 向发送协议缓存顺序添加协议
        public void SendMessage(SPacket packet) {
            // The cast throws InvalidCastException if the packet is not an SWritePacket.
            _sendList.Add((SWritePacket)packet);
        }

        // 重新连接
        public bool ReConnect(Action callBack) {
            // UDP gives no completion event, so the callback runs right after a successful
            // UDPConnect and not at all on failure.
            if (_socketType == SSocketType.udp) {
                if (!UDPConnect(_connectInfo.Ip, _connectInfo.Port)) return false;
                if (callBack != null) callBack();
                return true;
            }
            // TCP reuses the stored host and port; Connect closes the old socket first.
            return Connect(_connectInfo.Ip, _connectInfo.Port, callBack);
        }

        // 断开连接
        public void Disconnect() {
            // 关闭当前socket
            if (_socket != null) {
                try {
                    // Closing makes a pending receive complete with an exception, which the
                    // receive callback catches and returns from, ending the loop.
                    _socket.Close();
                    Log.Critical("SSocket: 断开连接...");
                } catch (Exception e) {
                    Log.Error("SSocket: 断开连接错误..." + e);
                }
            }
            _connectInfo.IsConnect = false;
            // Queued sends and undelivered packets are discarded along with the socket.
            Clear();
        }

        // 是否连接服务器
        public bool IsConnect() {
            return _connectInfo.IsConnect;
        }

        /// <summary>
        /// Clears under the receive lock so the receive thread cannot add packets halfway through;
        /// _sendList is emptied too, dropping unsent packets.
        /// </summary>
        public void Clear() {
            lock (_receiveList) {
                _receiveCache.Clear();
                _sendList.Clear();
                _receiveList.Clear();
                _receiveBlockList.Clear();
            }
        }
    }
}
