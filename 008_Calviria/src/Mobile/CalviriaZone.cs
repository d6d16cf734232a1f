/*
 * Holds one zone's alias, number and channel list, which are set once in the constructor and then
 * only read, and formats them as a single string for logging.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace Calviria.Mobile
{
    public class CalviriaZone
    {
        #region Accessors

        public string Alias { get; private set; }

        public UInt16 Number { get; private set; }

        public IEnumerable<CalviriaChannel> Channels { get; private set; }

        #endregion

        #region Construction

        public CalviriaZone(string alias, UInt16 zoneNum, IEnumerable<CalviriaChannel> channels)
        {
            if (channels == null)
                throw new ArgumentNullException("channels");
            // Copies the sequence into a new list, so later changes to the caller's collection do
            // not change the zone. Only the channels are checked for null; a null alias is
            // accepted.
            Channels = new List<CalviriaChannel>(channels);
            Alias = alias;
            Number = zoneNum;
        }

        #endregion

        #region Object Overrides

        public override string ToString()
        {
            return this.GetType().Name + "[" + "alias=" + Alias +
                ", index=" + Number + " channels=" + String.Join(", ", Channels) + "]";
        }

        #endregion
    }
}
