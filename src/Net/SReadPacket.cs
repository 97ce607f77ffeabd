/*
 * A received packet: reads the 28-byte header's fields back from network byte order, and the rest
 * of the bytes as the body.
 */
using System;
using System.Net;

namespace XXEngine.Net
{
    /// <summary>
    /// All parsing is in the constructor: fields are read in the order SWritePacket writes them,
    /// and index moves past each one by its size constant.
    /// </summary>
    public class SReadPacket : SPacket
    {
        public SReadPacket(byte[] bData) : base(bData)
        {
            int index = 0;
            // NetworkToHostOrder turns each big-endian field into host byte order at that field's
            // own width.
            Version = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(bData, index));
            index += PACKET_VER;
            PacketLen = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(bData, index));
            index += PACKET_LEN;
            Seq = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(bData, index));
            index += PACKET_SEQ;
            MesgId = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(bData, index));
            index += PACKET_CMD;
            SubCommand = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(bData, index));
            index += PACKET_SUBCMD;
            Srcid = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(bData, index));
            index += PACKET_SRCID;
            Desid = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(bData, index));
            index += PACKET_DESID;

            // The body is every byte after the header and is sized from the buffer rather than
            // from PacketLen; a buffer shorter than the header makes BitConverter throw before
            // this point.
            byte[] body = new byte[bData.Length - index];
            Array.Copy(bData, index, body, 0, body.Length);
            Body = body;
        }
    }
}
