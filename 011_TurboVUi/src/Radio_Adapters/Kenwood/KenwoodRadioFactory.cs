/*
 * Supplies the Kenwood parts for the generic radio factory. These are the Kenwood ID, display and
 * button converters, a RadioConfig built from KenwoodRadioSettings, and a transceiver made by the
 * radio library's Kenwood factory from the connection config, the zones and that RadioConfig.
 */
using System;
using DrabeLio.Radios.Kenwood;
using DrabeLio.Radios.Kenwood.Models;
using FileLogLib;
using DrabeLio.Radios.Common.Models.Config;
using DrabeLio.Radios.Common.Models;
using System.Collections.Generic;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.DataTypes;
using TurboVUi.Radio_Adapters.GenericRadio;

namespace TurboVUi.Radio_Adapters.Kenwood
{
  // TurboVUi.Zone/Channel (the wire types) would hide the radio library's here.
  using Zone = DrabeLio.Radios.Common.Models.Zone;
  using Channel = DrabeLio.Radios.Common.Models.Channel;

  public class KenwoodRadioFactory : GenericRadioFactoryBase<KenwoodTransceiver>
  {
    #region GenericRadioFactory<KenwoodTransceiver> Members

    protected override KenwoodTransceiver CreateRadioTransceiver(GenericRadioConfig genericConfig, List<Zone> zones, object config)
    {
      var helper = new DrabeLio.Radios.Kenwood.KenwoodTranceiverFactory();
      // config comes from CreateConfigObject; the as-cast passes null if it is not a RadioConfig.
      return helper.Create(genericConfig, zones, config as RadioConfig);
    }

    protected override object CreateConfigObject(IGenericRadioConfigObject settings)
    {
        var thesettings = settings as KenwoodRadioSettings;
        // A fallback built from fixed values, returned when building from the settings throws.
        var config = new RadioConfig(100, 1001, 1, 10, 10);
        // If settings is not a KenwoodRadioSettings, thesettings is null and reading its
        // properties throws; the exception is logged and the fallback is kept.
        try
        {
            config = new RadioConfig(thesettings.OwnAnalogFleet, thesettings.OwnAnalogId, thesettings.OwnDigitalId, thesettings.FleetsyncResetTimer, thesettings.NxdnResetTimer,
                thesettings.AnalogOnlineStatus, thesettings.AnalogOfflineStatus, thesettings.DigitalOnlineStatus, thesettings.DigitalOfflineStatus,
                thesettings.DigitalHornAlertStatus, false);
        }
        catch (Exception ex)
        {
            FileLog.Error("Kenwood RadioConfig: " + ex.Message);
        }

        return config;
    }

    protected override IGenericRadioIdConverter CreateRadioIdConverter()
    {
      return new KenwoodRadioIdConverter();
    }

    protected override IGenericRadioDisplayConverter CreateRadioDisplayConverter()
    {
      return new KenwoodRadioDisplayConverter();
    }

    protected override IGenericRadioButtonConverter CreateRadioButtonConverter()
    {
      return new KenwoodRadioButtonConverter();
    }
    #endregion GenericRadioFactory<KenwoodTransceiver> Members
  }
}
