/*
 * A packet to send: the 28-byte header (version, total length, sequence, command, sub-command,
 * source id, destination id, in network byte order) followed by the body. SPacket patches the
 * length field as the bytes are appended.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace XXEngine.Net
{
    public class SWritePacket : SPacket
    {
        private static Int16 _seq = 0;

        public SWritePacket(Int16 mesgId, byte[] body) : base(mesgId)
        {
            Version = PACKET_FLAG;
            Seq = _seq++;
            Srcid = srcid;
            Desid = desid;
            Body = body;

            List<byte> head = new List<byte>();
            head.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(Version)));
            head.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(PACKET_HEAD + body.Length)));
            head.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(Seq)));
            head.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(MesgId)));
            head.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(SubCommand)));
            head.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(Srcid)));
            head.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(Desid)));
            AddData(head.ToArray());
            AddData(body);
        }
    }
}
