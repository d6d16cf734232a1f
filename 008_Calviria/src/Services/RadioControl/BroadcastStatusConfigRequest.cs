/*
 * Models a request carrying up to three broadcast-status configurations, each a target plus a
 * notify flag. The nested Serializer writes a count byte followed by two bytes per entry: the
 * target value, then 0x01 to notify or 0x00 not to. Unserialize reads the same layout and builds
 * the result through the public constructor, so the constructor's null and count rules apply to
 * decoded data as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Calviria.Services.RadioControl
{
    public class BroadcastStatusConfigRequest
    {
        public BroadcastStatusConfigRequest(IEnumerable<BroadcastConfiguration> config)
        {
            if (config == null)
                throw new ArgumentNullException("config");

            // Any, Count and the List copy each enumerate config, so a lazily produced sequence is
            // evaluated three times.
            if (config.Any(s => s == null))
                throw new ArgumentNullException("config value was null");

            if (config.Count() > 3)
                throw new ArgumentException("only 3 configuration allowed");

            // Copying into a new list means later changes to the caller's collection do not alter
            // this request.
            Configuration = new List<BroadcastConfiguration>(config);
        }

        public IEnumerable<BroadcastConfiguration> Configuration { get; private set; }

        public class BroadcastConfiguration
        {
            public enum Target : byte
            {
                BroadcastTxStatus = 0x00,
                BroadcastRxStatus = 0x01,
                RepeaterBroadcastTxStatus = 0x02,
            }

            public bool ShouldNotify { get; private set; }
            public Target ConfigTarget { get; private set; }

            public BroadcastConfiguration(bool shouldNotify, Target configTarget)
            {
                ShouldNotify = shouldNotify;
                ConfigTarget = configTarget;
            }
        }

        public class Serializer : CalviriaPayloadSerializer<BroadcastStatusConfigRequest>
        {
            const byte Notify = 0x01;
            const byte DoNotNotify = 0x00;

            public Serializer()
                : base(0x02, 0x10C9)
            {
            }

            public override void Serialize(BroadcastStatusConfigRequest obj, System.IO.Stream stream)
            {
                // The byte cast cannot overflow because the constructor caps the list at three
                // entries; for example, RxStatus with notify followed by TxStatus without it
                // serializes as 02 01 01 00 00.
                byte listLength = (byte)obj.Configuration.Count();
                stream.WriteByte(listLength);
                foreach (var cfg in obj.Configuration)
                {
                    stream.WriteByte((byte)cfg.ConfigTarget);
                    if (cfg.ShouldNotify)
                        stream.WriteByte(Notify);
                    else
                        stream.WriteByte(DoNotNotify);
                }
            }

            public override BroadcastStatusConfigRequest Unserialize(System.IO.Stream stream)
            {
                // ReadByte returns -1 at end of stream, which is reported as an IOException rather
                // than read as a count.
                int listLengthAsInt = stream.ReadByte();
                if (listLengthAsInt == -1)
                    throw new IOException("stream end");

                var configurations = new List<BroadcastConfiguration>();

                byte listLength = (byte)listLengthAsInt;
                for (int i = 0; i < listLength; i++)
                {
                    int targetAsInt = stream.ReadByte();
                    if (targetAsInt == -1)
                        throw new IOException("stream end reading target");

                    int operationAsInt = stream.ReadByte();
                    if (operationAsInt == -1)
                        throw new IOException("stream end reading operation");

                    // Any operation byte other than 0x01 decodes as do-not-notify, and the target
                    // byte is cast without checking that it is a defined Target value.
                    var configuration = new BroadcastConfiguration(
                        operationAsInt == (byte)Notify,
                        (BroadcastConfiguration.Target)(byte)targetAsInt);

                    configurations.Add(configuration);
                }

                // A count byte above three is read in full and then rejected here by the
                // constructor with an ArgumentException.
                return new BroadcastStatusConfigRequest(configurations);
            }
        }
    }
}
