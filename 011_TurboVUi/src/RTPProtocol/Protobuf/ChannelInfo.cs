/*
 * Protobuf-net message carrying a channel and a zone name as fields 1 and 2; the parameterless
 * constructor sets both to empty strings.
 */
using ProtoBuf;

namespace RTPProtocol.Protobuf
{
	[ProtoContract()]
	public class ChannelInfo
	{
		[ProtoMember(1)]
		public string Channel { get; set; }

		[ProtoMember(2)]
		public string Zone { get; set; }

		public ChannelInfo()
			: this("", "")
		{ }

		public ChannelInfo(string channel, string zone)
		{
			Channel = channel;
			Zone = zone;
		}
	}
}
