using System.IO;

namespace Calviria.Services
{
    /// <summary>
    /// Base of every payload serializer: the framing reads MsgHeader, OpCode and MessageEnd, and
    /// the subclass writes and reads only the body.
    /// </summary>
    public abstract class CalviriaPayloadSerializer<T> : IServiceSerializer, ICalviriaPayloadSerializer<T>
    {
        protected CalviriaPayloadSerializer(byte msgHeader, ushort opCode)
        {
            MsgHeader = msgHeader;
            OpCode = opCode;
        }

        public byte MsgHeader { get; private set; }
        public ushort OpCode { get; private set; }
        public byte MessageEnd { get { return 0x03; } }

        public abstract void Serialize(T obj, Stream stream);
        public abstract T Unserialize(Stream stream);

        public void SerializeObject(object obj, Stream stream)
        {
            Serialize((T)obj, stream);
        }

        public object UnserializeObject(Stream stream)
        {
            return Unserialize(stream);
        }
    }

    /// <summary>
    /// Service header bytes (ServiceCode) that serializers pass to their base.
    /// </summary>
    public static class CalviriaModule
    {
        public const byte RadioControl = (byte)ServiceCode.RadioControlProtocol;
        public const byte RadioRegistration = (byte)ServiceCode.RadioRegistrationService;
    }
}

namespace Calviria.Services.RadioControl
{
    public static class RadioControlPayloadType
    {
        public const ushort RadioCheck = (ushort)ServiceOpCode.RadioCheck;
        public const ushort RadioEnableAck = (ushort)ServiceOpCode.RadioEnableAck;
    }
}

namespace Calviria.Services.RadioRegistration
{
    public static class RadioRegistrationPayloadType
    {
        public const ushort RadioOnlineStatusCheckRequest = (ushort)ServiceOpCode.RadioOnlineStatusCheckRequest;
    }
}
