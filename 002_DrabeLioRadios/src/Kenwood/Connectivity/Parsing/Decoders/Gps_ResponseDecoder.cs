/*
 * Turns the text payload of a GPS response into a position packet. Decode splits the payload into
 * '$'-delimited sentences and first looks for a PKLDS or PKNDS sentence, read with the RMC-style
 * field layout that includes speed. Only if neither is found does it look for PKLSH or PKNSH, read
 * with the GLL-style layout that has no speed. L-prefixed sentences give an analog packet with
 * fleet, unit and status numbers, and N-prefixed ones give a digital packet without a fleet. Those
 * numbers are taken from fields counted back from the end of the sentence, and coordinates are
 * converted from degree-minute text to decimal degrees.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ValneTia.Logging;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class Gps_ResponseDecoder : KenwoodPacketDecoder
    {
        /// <summary>
        /// Registers only the GPS response command, mapped to the base Gps_ResponsePacket type.
        /// </summary>
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            var list = new KenwoodPacketDecoder_CommandToPacketList();
            list.Add(CommandCode.GpsResponse, typeof(Gps_ResponsePacket));
            return list;
        }

        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            // The '$' prefix means that splitting on '$' leaves each sentence without its marker;
            // the empty piece before the first marker matches no prefix and is skipped.
            var recievedGpsString = "$" + (string)KenwoodObjectDecoder.DecodeObject(data, typeof(string));
            var allGpsArray = recievedGpsString.Split(new[] { '$' });

            Gps_ResponsePacket toReturn = null;

            foreach (var gpsSentence in allGpsArray)
            {
                // The first match ends the loop, so any later sentences are ignored.
                if (gpsSentence.StartsWith("PKLDS"))
                {
                    // For a 10-field sentence, indexFromEnd 4 and count 3 read fields 5, 6 and 7
                    // as fleet, unit and status, and leave the last two fields unread.
                    var allStuff = GetIntsFromEndOfGpsString(gpsSentence, indexFromEnd: 4, count: 3);
                    var allGps = ProcessGprmcData(gpsSentence);
                    toReturn = new Gps_AnalogResponsePacket(sourceFleet: allStuff[0],
                                                            sourceId: allStuff[1],
                                                            statusId: allStuff[2],
                                                            baseResponse: allGps);
                    break;
                }
                if (gpsSentence.StartsWith("PKNDS"))
                {
                    // Replacing ',U' turns a field such as ',U1234' into ',1234' so it parses; the
                    // position fields are still read from the unchanged sentence.
                    var allStuff = GetIntsFromEndOfGpsString(gpsSentence.Replace(",U", ","), indexFromEnd: 3, count: 2);
                    var allGps = ProcessGprmcData(gpsSentence);
                    toReturn = new Gps_DigitalResponsePacket(sourceId: allStuff[0],
                                                             statusId: allStuff[1],
                                                             baseResponse: allGps);
                    break;
                }
            }

            // This second pass runs only when no sentence with speed was found, and the packets it
            // builds carry statusId -1.
            if (toReturn == null)
            {
                foreach (var gpsSentence in allGpsArray)
                {
                    if (gpsSentence.StartsWith("PKLSH"))
                    {
                        var allStuff = GetIntsFromEndOfGpsString(gpsSentence, indexFromEnd: 2, count: 2);
                        var allGps = ProcessGpgllcData(gpsSentence);
                        toReturn = new Gps_AnalogResponsePacket(sourceFleet: allStuff[0],
                                                                sourceId: allStuff[1],
                                                                statusId: -1,
                                                                baseResponse: allGps);
                        break;
                    }
                    if (gpsSentence.StartsWith("PKNSH"))
                    {
                        var allStuff = GetIntsFromEndOfGpsString(gpsSentence.Replace(",U", ","), indexFromEnd: 1, count: 1);
                        var allGps = ProcessGpgllcData(gpsSentence);
                        toReturn = new Gps_DigitalResponsePacket(sourceId: allStuff[0],
                                                                 statusId: -1,
                                                                 baseResponse: allGps);
                        break;
                    }
                }
            }

            // When no sentence is recognised, the method logs a warning and returns null rather
            // than throwing.
            if (toReturn == null)
                Logger.Warning("Incorrect GPS configuration. GPS data is of an incorrect format.");

            return toReturn;
        }

        /// <summary>
        /// Reads the RMC-style layout: field 2 is the fix flag ('A' means a position), fields 3 to
        /// 6 are latitude, hemisphere, longitude and hemisphere, and field 7 is speed in knots.
        /// South and west make the coordinate negative.
        /// </summary>
        private Gps_ResponsePacket ProcessGprmcData(string gpsSentence)
        {
            if (!gpsSentence.StartsWith("GPRMC") &&
                !gpsSentence.StartsWith("PKLDS") &&
                !gpsSentence.StartsWith("PKNDS"))
                throw new GenericKenwoodException("Error processing GPS data.");

            var data = gpsSentence.Split(new[] { ',' });
            var hasPosition = (data[2] == "A");
            var latitude = ParseCoordinateString(data[3]);
            latitude = (data[4] == "N") ? latitude : -latitude;
            var longitude = ParseCoordinateString(data[5]);
            longitude = (data[6] == "E") ? longitude : -longitude;
            double speed = -1;
            // Converts knots to miles per hour, so 10 knots gives 11.5078; an empty or non-numeric
            // field sets speed to -1.
            try { speed = Convert.ToDouble(data[7], CultureInfo.InvariantCulture) * 1.15078; }
            catch { speed = -1; }

            return new Gps_ResponsePacket(hasPosition, latitude, longitude, speed);
        }

        /// <summary>
        /// Reads the GLL-style layout, where fields 1 to 4 are latitude, hemisphere, longitude and
        /// hemisphere and field 6 is the fix flag. There is no speed field, so speed is always 0
        /// and a warning is logged on every call.
        /// </summary>
        private Gps_ResponsePacket ProcessGpgllcData(string gpsSentence)
        {
            if (!gpsSentence.StartsWith("GPGLL") &&
                !gpsSentence.StartsWith("PKLSH") &&
                !gpsSentence.StartsWith("PKNSH"))
                throw new GenericKenwoodException("Error processing GPS data.");

            Logger.Warning("Incorrect GPS configuration. GPS data doesn't contain speed.");
            var data = gpsSentence.Split(new[] { ',' });
            var hasPosition = (data[6] == "A");
            var latitude = ParseCoordinateString(data[1]);
            latitude = (data[2] == "N") ? latitude : -latitude;
            var longitude = ParseCoordinateString(data[3]);
            longitude = (data[4] == "E") ? longitude : -longitude;
            var speed = 0;

            return new Gps_ResponsePacket(hasPosition, latitude, longitude, speed);
        }

        /// <summary>
        /// Splits on commas and reads count consecutive fields, starting indexFromEnd + 1 places
        /// from the end.
        /// </summary>
        private int[] GetIntsFromEndOfGpsString(string gpsString, int indexFromEnd, int count)
        {
            #region verifications yo!
            if (string.IsNullOrEmpty(gpsString))
                throw new ArgumentNullException("gpsString");
            var data = gpsString.Split(new[] { ',' });

            // The first check keeps index at 0 or above; the second requires the last field read
            // to come before the final field.
            if (!(indexFromEnd < data.Length))
                throw new ArgumentOutOfRangeException("indexFromEnd");
            int index = data.Length - indexFromEnd - 1;

            if (!(index + count < data.Length))
                throw new ArgumentOutOfRangeException("count");
            #endregion

            var ints = new List<int>();
            for (int i = 0; i < count; i++)
            {
                var str = data[index + i];
                int val = -1;
                // A field that fails to parse becomes 0, because TryParse writes 0 to val on
                // failure and replaces the -1.
                int.TryParse(str, out val);
                ints.Add(val);
            }

            return ints.ToArray();
        }

        private double ParseCoordinateString(string str)
        {
            // The two digits before the decimal point are whole minutes and the digits before them
            // are degrees; e.g. "4807.038" is 48 + 7.038/60 = 48.1173.
            if (string.IsNullOrEmpty(str))
                return 0;
            var pointIndex = str.IndexOf('.');
            // Without a decimal point, the last two characters are the minutes, so "4807" gives 48
            // + 7/60. Fewer than two characters before the point makes Substring throw.
            var degreeString = str.Substring(0, ((pointIndex < 0) ? str.Length : pointIndex) - 2);
            var minuteString = str.Substring(degreeString.Length);
            var degrees = Convert.ToInt32(degreeString);
            var minutes = Convert.ToDouble(minuteString, CultureInfo.InvariantCulture);

            return degrees + (minutes / 60.0);
        }
    }
}
