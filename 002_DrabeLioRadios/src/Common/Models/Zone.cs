/*
 * Groups a numbered, named zone with its channels. The list passed in is stored as is, so later
 * changes to it show through Channels.
 */
using System.Collections.Generic;

namespace DrabeLio.Radios.Common.Models
{
    public class Zone
    {
        public int Number { get; private set; }
        public string Name { get; private set; }
        public List<Channel> Channels { get; private set; }

        public Zone(int number, string name, List<Channel> channels)
        {
            Number = number;
            Name = name;
            Channels = channels;
        }
    }
}
