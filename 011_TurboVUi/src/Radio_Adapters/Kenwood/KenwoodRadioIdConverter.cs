/*
 * Translates between the gateway's numeric RadioId values and Kenwood ids. Digital ids are held as
 * prefixed strings and unit ids, and analog ids as fleet and unit numbers. Callers must say
 * whether the channel is digital, because the two forms live in different fields of
 * KenwoodRadioId. On the gateway side, the group id 0xFFFFFF pairs with a zero Kenwood id for all
 * call.
 */
using System;
using TurboVUi.Radio_Adapters.GenericRadio;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Kenwood;
using DrabeLio.Radios.Kenwood.DataTypes;

namespace TurboVUi.Radio_Adapters.Kenwood
{
    public class KenwoodRadioIdConverter : IGenericRadioIdConverter
    {
        public IGenericRadioId ConvertToGenericRadioId(uint id, RadioIdType type, bool isDigital)
        {
            KenwoodRadioId genericId = new KenwoodRadioId();

            // Group 0xFFFFFF becomes 0, so a digital all-call id comes out as "G0".
            if (type == RadioIdType.Group && id == 0xFFFFFF)
                id = 0;
            if (isDigital)
            {
                // Private ids get a "U" prefix and every other type gets "G". For example, private
                // 1234 becomes "U1234".
                string gen = type == RadioIdType.Private ?  "U" : "G";
                gen += id.ToString();
                genericId.DigitalID = gen.ToString();
            }
            else
            {
                genericId.AnalogID = id.ToString();
            }
            
            
            return genericId;
        }

        public RadioId ConvertToRadioId(IGenericRadioId id, bool isDigital)
        {
            // The id must be a KenwoodRadioId; any other type gives null here, and the member
            // accesses below then throw.
            KenwoodRadioId genericId = id as KenwoodRadioId;
            RadioId mtId = null;

            if (isDigital)
            {
                // An all-call unit id of 0 maps back to 0xFFFFFF. Only the AllCall id type
                // produces a Group id; every other digital type is treated as private.
                uint digId = genericId.DigitalUnitIdType == DigitalIdType.AllCall && genericId.DigitalUnitId == 0 ? 0xFFFFFF:
                        System.Convert.ToUInt32(genericId.DigitalUnitId);
                RadioIdType idType = genericId.DigitalUnitIdType == DigitalIdType.AllCall ? RadioIdType.Group : RadioIdType.Private;
                mtId = new RadioId(digId,idType,RadioIdDisplayType.Dec);
            }
            else 
            {
                // Fleet 0 with unit 0 gives 0xFFFFFF. If only one of the two is zero, the id
                // becomes a group id, but its value is still taken from AnalogID.
                uint analogId = genericId.AnalogFleetId == 0 &&
                    genericId.AnalogUnitId == 0 ? 0xFFFFFF : System.Convert.ToUInt32(genericId.AnalogID);
                RadioIdType idType = (genericId.AnalogFleetId == 0 || genericId.AnalogUnitId == 0) ?
                        RadioIdType.Group : RadioIdType.Private;
                mtId = new RadioId(analogId, idType, RadioIdDisplayType.Dec);
            }
            return mtId;

        }

        public uint ConvertIdToUInt32(IGenericRadioId id, bool isDigital)
        {
            KenwoodRadioId genericId = id as KenwoodRadioId;
            return isDigital ? (uint)genericId.DigitalUnitId :
                System.Convert.ToUInt32(genericId.AnalogID);
        }
    }
}
