using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CustomSerializer;


namespace AsyncSocket
{
	/// <summary>
	/// A frame is a fixed-size PacketHeader followed by Length body bytes. The checksum covers the
	/// body bytes plus the header's format, length and uid.
	/// </summary>
	public class TurboVUiProtocol
	{
		static int Max_Packet_Size = 65000;

		public static byte[] ToBytes(Object obj, UInt16 uid, bool replyFlag)
		{
			//Create header
			PacketHeader header = new PacketHeader();
			header.MagicNumber = 28527;
			header.uid = uid;
			header.DataFormat = PACKET_DATA_FORMAT.COMPACT_SERIALIZED;
			if (replyFlag) header.DataFormat |= PACKET_DATA_FORMAT.ISREPLY;
				
			//Serialize data
			byte[] dataArray = CompactSerializer.Serialize(obj).ToArray();
			
			//Set header length
			header.Length = (UInt16)dataArray.Length;
			
			//Calculate checksum - last part
			header.checksum = TurboVUiProtocol.ComputeChecksum(header, dataArray);

			//Get bytes
			byte[] headerBytes = SocketUtil.GetBytesFromPacketHeader(header);

			//Make sure we arent sending too much
			int totalSize = headerBytes.Length + dataArray.Length;
			// The limit is exclusive: header plus body must total under 65000 bytes.
			if (totalSize >= Max_Packet_Size)
			{
				throw new Exception("Packet size exceeded Maximum: " + Max_Packet_Size);
			}
			
			//Concat and return
			byte[] resultArray = new byte[headerBytes.Length + dataArray.Length];
			Buffer.BlockCopy(headerBytes, 0, resultArray, 0, headerBytes.Length);
			Buffer.BlockCopy(dataArray, 0, resultArray, headerBytes.Length, dataArray.Length);

			return resultArray;
		}

		/// <summary>
		/// A plain sum that wraps on overflow. Example: body {1,2}, Length 2, uid 7 gives 3 + 2 + 7
		/// = 12 plus the format value.
		/// </summary>
		public static UInt32 ComputeChecksum(PacketHeader header, byte[] data)
		{
			uint unchecksum = 0;
			if (data != null)
			{
				for (int i = 0; i < data.Length; i++)
				{
					unchecksum += (uint)data[i];
				}
			}
			unchecksum += (UInt32)header.DataFormat + (UInt32)header.Length + (UInt32)header.uid;
			return unchecksum;
		}

		//Given the receive stream, decode the data and uncompress accordingly
		//Then deserialize the object and return result
		public static DecodedSocketObject[] DecodePackets(LinkedListStream stream)
		{
            var retArray = new List<DecodedSocketObject>();       //maybe alot of items
            
            //Loop until no complete packet is left, because a receiveStream may have multiple packets
			PacketHeader header;
			byte[] rawData;
			bool packetRecv = GetNextMessage(stream, out header, out rawData);
			while(packetRecv)
			{
				//First, check checksum before decompress	
				UInt32 compBit = ComputeChecksum(header, rawData);
				// Throwing discards packets already decoded in this call. The bad frame has
				// already been consumed from the stream.
				if (header.checksum != compBit)
				{
					throw new Exception("Invalid Checksum");
				}
				
                //Decompress
                if ( ((byte)header.DataFormat & (byte)PACKET_DATA_FORMAT.COMPRESSED) > 0 )
				{
					rawData = SocketUtil.Decompress(rawData, null);
				}
				
				//Deserialize object
                object retObj = null;
				// SERIALIZED is tested before COMPACT_SERIALIZED, so it wins when both bits are
				// set.
				if ( ((byte)header.DataFormat & (byte)PACKET_DATA_FORMAT.SERIALIZED) > 0 )
				{
					try
					{
						retObj = SocketUtil.Deserialize(rawData);
					}
				    catch (Exception ex)
				    {
					}
				}
				else if ( ((byte)header.DataFormat & (byte)PACKET_DATA_FORMAT.COMPACT_SERIALIZED) > 0 )
				{
				    try
				    {
				        retObj = CustomSerializer.CompactSerializer.Deserialize(rawData);
				    }
				    catch (Exception x)
				    {
				    }
				}
				
                // Frames that yield no object, such as those with neither serializer flag, are not
                // returned.
                if (retObj != null)
                {
                    retArray.Add(new DecodedSocketObject(header, retObj, rawData));
                }
				
				//Get next set of objects in messages. When returns false, it ends the while loop
				packetRecv = GetNextMessage(stream, out header, out rawData);
			} 

            return retArray.ToArray();
		}
		
		
		public static bool GetNextMessage(LinkedListStream stream, out PacketHeader header, out byte[] data)
		{
			//First check enough to read PacketHeader
			int packetHeaderSize = Marshal.SizeOf(typeof(PacketHeader));
			if (stream.Length >= packetHeaderSize)
			{
				//Peek into stream(dont remove yet)
				byte[] headerBytes = new byte[packetHeaderSize];
				// Peeks without consuming, so a partial body leaves the header in place for the
				// next call.
				stream.Peek(headerBytes, packetHeaderSize);
				header = SocketUtil.GetPacketHeaderFromBytes(headerBytes);
				
				if (header.MagicNumber != 28527)
				{
					throw new Exception("Invalid packet header: Invalid magic number");
				}
					
				// Length is a UInt16, so only values 65001 to 65535 can trip this.
				if (header.Length > Max_Packet_Size)
				{
					throw new Exception("Invalid packet header: Length exceeds maximum");
				}

				//If the stream has enough data to remove the object, do so and advance stream
				if (stream.Length >= packetHeaderSize + header.Length)
				{
					//Read data
					stream.Read(headerBytes);
					
					//Read the body
					data = new byte[header.Length];
					stream.Read(data);
					return true;
				}

			}
			
			header = PacketHeader.Null;
			data = null;
			return false;
		}
	}
	
	public class DecodedSocketObject
	{
		public PacketHeader Header {get;private set;}
		public Object Object {get;private set;}
		public byte[] Data {get;private set;}
	
		public DecodedSocketObject(PacketHeader header, object obj, byte[] data)
		{
			this.Header = header;
			this.Object = obj;
			this.Data = data;
		}
	}
}
