/*
 * Describes one radio channel as an immutable value. The constructor checks the number and name,
 * then stores all six settings through private setters, so nothing outside the class can change
 * them later. Equals treats two channels as equal only when every one of those settings matches.
 */
using DrabeLio.Radios.Common.DataTypes;
using System;

namespace DrabeLio.Radios.Common.Models
    {
    public class Channel 
        {
        int number;
        string name;
        ChannelMode type;
        SystemMode system_mode;
        bool requires_call_ack;
        TxAniType tx_ani_mode;


        public Channel( 
                int number,
                string name,
                ChannelMode type,
                SystemMode system_mode,
                bool requiresCallAck,
                TxAniType tx_ani_mode)
            {
            // Zero is accepted. Only negative numbers are rejected, with the parameter name as the
            // message.
            if(number < 0)
                throw new  ArgumentOutOfRangeException("number");
            // Rejects null, empty or space-only names such as "   ". Trim here strips only the
            // space character, so a name made of a single tab passes.
            if(string.IsNullOrEmpty(name) || string.IsNullOrEmpty(name.Trim(new char[]{' '})))
               throw new  ArgumentException("name");
            
                // Values are assigned through the private setters rather than the fields. The name
                // is stored untrimmed, so " A " keeps its spaces.
                Number = number;
                Name = name;
                Type = type;
                SystemMode = system_mode;
                RequiresCallAcknowlegement = requiresCallAck;
                AnalogTransmitAniMode = tx_ani_mode;
            } //eof ctor


        public int Number
            {
            get
                {
                return number;
                }

            private set
                {
                number = value;
                }
            } //eof number

        public string Name
            {
            get
                {
                return name;
                }

            private set
                {
                name = value;
                }
            } //eof Name



        public ChannelMode Type
            {
            get {
                    return type;
                }
            private set {
                     type = value;
                }
            } // eof Type

        public SystemMode SystemMode
            {
            get
                {
                return system_mode;
                }

            private set
                {
                system_mode = value;
                }
            } //eof SystemMode


        public bool RequiresCallAcknowlegement
            {
            get
                {
                return requires_call_ack;
                }

            private set
                {
                requires_call_ack = value;
                }
            }//eof RequiresCallAcknowledgment

        public TxAniType AnalogTransmitAniMode
            {
            get
                {
                return tx_ani_mode;
                }

            private set
                {
                tx_ani_mode = value;
                }
            }//eof AnalogTransmitAniMode


        /// <summary>
        /// Compares all six properties. Name uses string ==, which is ordinal and case-sensitive,
        /// so "Ch1" and "ch1" differ.
        /// </summary>
        public override bool Equals(object obj)
            {
            bool status = false;
            // A null argument, or any object that is not a Channel, becomes null here and yields
            // false.
            Channel other = obj as Channel;
            if (other != null &&
                other.Number == Number &&
                other.Name == Name &&
                other.Type == Type &&
                other.SystemMode == SystemMode &&
                other.RequiresCallAcknowlegement == RequiresCallAcknowlegement &&
                other.AnalogTransmitAniMode == AnalogTransmitAniMode)
                {
                status = true;
                }
            return status;
            }



        } // eof Class
    } //eof namespace
