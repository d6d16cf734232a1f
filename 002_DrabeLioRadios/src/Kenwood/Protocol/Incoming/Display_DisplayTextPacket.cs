namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    /// <summary>
    /// Returns some text to be displayed on the screen
    /// </summary>
    /// <remarks>
    /// Since there can be a title and a message, this packet doesn't translate into a Text packet.
    /// </remarks>
    public class Display_DisplayTextPacket : KenwoodRxPacket
    {
        # region CTOR
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="title">The packet's Title</param>
        /// <param name="text">The packet's Text</param>
        /// <param name="subtext">The packet's Subtext</param>
        public Display_DisplayTextPacket(string title, string text, string subtext)
        {
            // Values are stored exactly as passed, with no null or empty check, so any of the
            // three properties can be null and readers must allow for it.
            Title = title;
            Text = text;
            // The setters are private and nothing else in the class writes them, so these three
            // values stay fixed for the packet's lifetime.
            SubText = subtext;
        }
        # endregion

        # region Public Properties
        /// <summary>
        /// Gets the packet's title
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the packet's message text
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Gets the packet's SubText
        /// </summary>
        public string SubText { get; private set; }
        # endregion
    }
}
