namespace Calviria.Mobile
{
    /// <summary>
    /// One channel of a zone: its number in the zone and its alias.
    /// </summary>
    public class CalviriaChannel
    {
        public ushort Number { get; private set; }
        public string Alias { get; private set; }

        public CalviriaChannel(ushort number, string alias)
        {
            Number = number;
            Alias = alias;
        }

        public override string ToString()
        {
            return Number + "=" + Alias;
        }
    }
}
