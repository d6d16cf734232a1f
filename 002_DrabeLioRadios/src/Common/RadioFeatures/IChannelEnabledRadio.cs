/*
 * Declares the non-generic channel and zone surface of a radio: reading the current channel and
 * zone, moving by number or name, checking analog, digital and ANI settings, and raising
 * ChannelChanged. Command methods here report their result as a plain bool, and
 * IGenericChannelEnabledRadio redeclares them with a response type of its own.
 */
using System.Collections.ObjectModel;
using DrabeLio.Core.ApplicationModels.Objects;
using DrabeLio.Radios.Common.DataTypes;
using DrabeLio.Radios.Common.Models.Config;

namespace DrabeLio.Radios.Common.RadioFeatures
{
    /// <summary>
    /// Represents a non-generic interface of IGenericChannelEnabledRadio.
    /// </summary>
    public interface IChannelEnabledRadio
    {
        /// <summary>
        /// Occurs when the channel/zone has been changed on the radio,
        /// </summary>
        event ChannelChangedHandler ChannelChanged;

        Models.Channel CurrentChannel { get; }
        Models.Zone CurrentZone { get; }
        bool GetChannelNumber();
        bool GoToChannel(int channel_num);
        bool GoToChannel(string channel_name);
        bool GoToZone(int zone_num);
        bool GoToZone(string zone_name);
        bool GoToZoneAndChannel(int zone_num, int channel_num);
        bool GoToZoneAndChannel(string zone_name, string channel_name);
        void VerifyAnalog();
        void VerifyDigital();
        bool IsAniConfigured_BOT { get; }
        bool IsAniConfigured_EOT { get; }
        bool IsCurrentlyDigital { get; }
        bool RequiresCallAck { get; }
        ReadOnlyCollection<Models.Zone> Zones { get; }

        /// <summary>
        /// Pairs with the ReloadButtonSession, ReloadDataSession and ReloadDisplaySession members
        /// on the other feature interfaces.
        /// </summary>
        void ReloadChannelSession();
    }
}
