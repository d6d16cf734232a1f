/*
 * Incoming packet that reports a digital selective call. It adds an active flag to the source and
 * target ID types and numbers, which it passes to the base constructor.
 */
using DrabeLio.Radios.Kenwood.Events;
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;
using DrabeLio.Radios.Kenwood.DataTypes;


namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
    {
    public class Radio_DigitalSelectiveCallPacket : _TargetedAddressedDigitalRxPacket
        {
        bool is_active;
        public Radio_DigitalSelectiveCallPacket(  
            DigitalIdType source_type,
            int source_id,
            DigitalIdType target_type,
            int target_id,
            bool is_active
        ) : base(source_type, source_id, target_type, target_id)
            {
            // The flag is set once here, and its private setter keeps it unchanged after
            // construction.
            IsActive = is_active;
            }

        public bool IsActive
            {
            get 
                {
                    return is_active;
                }
            private set 
                {
                    is_active = value;
                }
            }


        }
    } // eof namespace
