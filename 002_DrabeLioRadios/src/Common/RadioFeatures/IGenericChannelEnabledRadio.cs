/*
 * Puts a response-typed version over IChannelEnabledRadio by redeclaring every member with new.
 * The command methods return TCommandResponseType instead of bool, while the properties and
 * ChannelChanged keep their types. A class implementing this interface must supply both sets of
 * members. Since the bool and TCommandResponseType versions differ only by return type, at least
 * one set has to be implemented explicitly.
 */
using System;
using System.Collections.ObjectModel;
using DrabeLio.Core.ApplicationModels.Objects;
using DrabeLio.Radios.Common.DataTypes;
using DrabeLio.Radios.Common.Models.Config;

namespace DrabeLio.Radios.Common.RadioFeatures
{
    /// <summary>
    /// Represents an object that supports Channel reading/writing.
    /// </summary>
    /// <typeparam name="TCommandResponseType"></typeparam>
    public interface IGenericChannelEnabledRadio<TCommandResponseType> : IChannelEnabledRadio where TCommandResponseType : struct, IConvertible
    {
        /// <summary>
        /// Occurs when the channel/zone has been changed on the radio,
        /// </summary>
        new event ChannelChangedHandler ChannelChanged;

        new Models.Channel CurrentChannel { get; }
        new Models.Zone CurrentZone { get; }
        /// <summary>
        /// Despite its name, this returns a command response rather than the channel number itself.
        /// </summary>
        new TCommandResponseType GetChannelNumber();
        new TCommandResponseType GoToChannel(int channel_num);
        new TCommandResponseType GoToChannel(string channel_name);
        new TCommandResponseType GoToZone(int zone_num);
        new TCommandResponseType GoToZone(string zone_name);
        new TCommandResponseType GoToZoneAndChannel(int zone_num, int channel_num);
        new TCommandResponseType GoToZoneAndChannel(string zone_name, string channel_name);
        /// <summary>
        /// VerifyAnalog and VerifyDigital keep the same void signature, so redeclaring them only
        /// hides the base members.
        /// </summary>
        new void VerifyAnalog();
        new void VerifyDigital();
        new bool IsAniConfigured_BOT { get; }
        new bool IsAniConfigured_EOT { get; }
        new bool IsCurrentlyDigital { get; }
        new bool RequiresCallAck { get; }
        new ReadOnlyCollection<Models.Zone> Zones { get; }
    }
}
