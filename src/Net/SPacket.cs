/*
 * Holds a binary packet as a growing byte list. The read constructor wraps received bytes as they
 * are. The send constructor stores only the message id and leaves the bytes to be appended through
 * AddData. After each append, the total length is rewritten into bytes 2 to 5, so the header
 * always carries the current size. PacketBytes returns a copy of the buffer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
namespace XXEngine.Net
{
    public class SPacket
    {
        public const Int16 PACKET_FLAG = 0x548a;
        /// <summary>
        /// 28 is the sum of the field widths below: 2 + 4 + 2 + 2 + 2 + 8 + 8.
        /// </summary>
        public const Int32 PACKET_HEAD = 28;//包头长度 
        public static Int32 srcid = 0;
        public static Int32 desid = 0;


        public const Int32 PACKET_VER = 2;//版本
        public const Int32 PACKET_LEN = 4;//总长度 [包头+包体]
        public const Int32 PACKET_SEQ = 2;//包序列
        public const Int32 PACKET_CMD = 2;//命令码
        public const Int32 PACKET_SUBCMD = 2;//子命令 扩展服务器相关的功能字段

        public const Int32 PACKET_SRCID = 8;//原发送方id 主要用做点对点通讯
        public const Int32 PACKET_DESID = 8;//目的接收方id

        private Int16 version;//版本
        /// <summary>
        /// Tracks the size of dataBuffers, header plus body. It is updated only when at least 6
        /// bytes exist.
        /// </summary>
        private Int32 packetLen;//总长度 [包头+包体]  
        private Int16 seq;//包序列
        private Int16 mesgId;//命令码  
        private Int16 subCommand;//子命令 扩展服务器相关的功能字段  
        private Int64 srcId;//原发送方id 主要用做点对点通讯  
        private Int64 desId;//目的接收方id
        private byte[] body;//包体

        public Int16 Version
        {
            get { return version; }
            protected set { this.version = value; }
        }

        public Int32 PacketLen
        {
            get { return packetLen; }
            protected set { this.packetLen = value; }
        }

        public Int16 Seq
        {
            get { return seq; }
            protected set { this.seq = value; }
        }

        public Int16 MesgId
        {
            get { return mesgId; }
            protected set { this.mesgId = value; }
        }

        public Int16 SubCommand
        {
            get { return subCommand; }
            protected set { this.subCommand = value; }
        }

        public Int64 Srcid
        {
            get { return srcId; }
            protected set { this.srcId = value; }
        }

        public Int64 Desid
        {
            get { return desId; }
            protected set { this.desId = value; }
        }

        public byte[] Body
        {
            get { return body; }
            protected set { this.body = value; }
        }

        /// <summary>
        /// 大位（默认为true）/小位
        /// </summary>
        protected bool HostToNetwork = false;

        /// <summary>
        /// Raw packet bytes. ChangePacketLen replaces this list with a patched copy rather than
        /// editing it in place.
        /// </summary>
        List<byte> dataBuffers = new List<byte>();

        public SPacket(byte[] bData)//读包数据
        {
            // Both constructors turn HostToNetwork on, so the length is patched in big-endian
            // order unless a derived class resets the flag.
            HostToNetwork = true;
            dataBuffers.AddRange(bData);
            // For a read packet, PacketLen is the received byte count and is not parsed from the
            // header.
            PacketLen = dataBuffers.Count;
        }

        public SPacket(Int16 mesgid)//发包 创建包头数据
        {
            HostToNetwork = true;
            // No bytes are written yet. The id lives only in the property until a derived class
            // appends the header.
            MesgId = mesgid;
        }
        public byte[] PacketBytes
        {
            get
            {
                // ToArray builds a new array, so changing the result does not alter the packet.
                return dataBuffers.ToArray();
            }
        }
        protected void AddData(byte[] bytes)
        {
            dataBuffers.AddRange(bytes);
            // Patches after every append, so the length field matches the buffer even when a
            // packet is built in several appends.
            ChangePacketLen();
        }

        void ChangePacketLen()
        {
            // Below 6 bytes the 4-byte length slot at bytes 2 to 5 is not complete, so nothing is
            // patched and PacketLen keeps its old value.
            if (dataBuffers.Count < 6) return;


            PacketLen = dataBuffers.Count;
            // HostToNetworkOrder reverses the bytes on a little-endian host. For example, a length
            // of 28 becomes 00 00 00 1C.
            var packetBytes = HostToNetwork ?
                    BitConverter.GetBytes(IPAddress.HostToNetworkOrder(PacketLen)) :
                    BitConverter.GetBytes(PacketLen);

            List<byte> allBytes = new List<byte>();
            for (var i = 0; i < dataBuffers.Count; i++)
            {
                // Bytes 0 and 1 hold the 2-byte version, so the 4 length bytes fill bytes 2 to 5,
                // matching the PACKET_VER and PACKET_LEN widths. Every other byte is copied
                // unchanged.
                if (i > 1 && i < 6 && (i - 2) < packetBytes.Length)
                {
                    allBytes.Add(packetBytes[i - 2]);
                    continue;
                }
                allBytes.Add(dataBuffers[i]);
            }
            dataBuffers.Clear();
            dataBuffers = allBytes;
        }
    }
}
