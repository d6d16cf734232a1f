/*
 * Builds a generic radio adapter in two stages. First the subclass-supplied ID, display and button
 * converters are created synchronously and the adapter is returned at once. Then a background task
 * reads the connection settings, converts the configured zones and channels, asks the subclass for
 * a transceiver and loads it into the adapter. Serial connections take voice and data COM port
 * names from ComPortConfig.dat in the working directory, try to enable the matching devices, and
 * are configured for 9600 baud with two stop bits. Errors in either stage are logged rather than
 * thrown, so a caller can hold an adapter that never gets a transceiver.
 */
using DrabeLio.Radios.Common;
using DrabeLio.Radios.Common.Exceptions;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.Models.Config;
using DrabeLio.Radios.Common.RadioFeatures;
using FileLogLib;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TurboVUi.Radio_Adapters.GenericRadio
{
  // TurboVUi.Zone/Channel (the wire types) would hide the radio library's here.
  using Zone = DrabeLio.Radios.Common.Models.Zone;
  using Channel = DrabeLio.Radios.Common.Models.Channel;

  public abstract class GenericRadioFactoryBase<TTransceiverType>
    where TTransceiverType : class, IGenericTransceiver
  {
    public IRadio Create(GenericRadioSettings settings, IGenericRadioConfigObject configObject)
    {
      IRadio result = null;

      try
      {
        var idConverter = CreateRadioIdConverter();
        var displayConverter = CreateRadioDisplayConverter();
        var buttonConverter = CreateRadioButtonConverter();

        result = new GenericRadioAdapter(idConverter, displayConverter, buttonConverter);
      }
      catch (Exception ex)
      {
        FileLog.Error("Error creating Generic Radio Adapter: " + ex.Message);
        FileLog.Error(ex.StackTrace);
      }

      // A failure creating any converter leaves result null, which is returned without starting
      // the background load.
      if (result == null)
        return result;

      // Runs as a separate task, so Create returns before the transceiver is loaded, and failures
      // from here on show only in the log.
      Task.Factory.StartNew(() =>
      {
        try
        {
          var genericConfig = CreateGenericConfig(settings);
          var zones = CreateZones(configObject.Zones);
          var config = CreateConfigObject(configObject);

          var transceiver = CreateRadioTransceiver(genericConfig, zones.ToList(), config);

          // Checked at runtime because the TTransceiverType constraint does not guarantee the
          // channel support the adapter needs.
          var isChanEnabled = typeof(IChannelEnabledRadio).IsAssignableFrom(transceiver.GetType());
          if (!isChanEnabled)
          {
            throw new GenericRadioException("The radio transceiver must implement IChannelEnabledRadio.");
          }

          ((GenericRadioAdapter)result).LoadTransceiver(transceiver);
        }
        catch (Exception ex)
        {
          FileLog.Error("Error starting radio... " + ex.Message);
          FileLog.Error(ex.StackTrace);
        }
      });

      return result;
    }

    private GenericRadioConfig CreateGenericConfig(GenericRadioSettings settings)
    {
      IConnectionConfig primaryConfig = null;
      IConnectionConfig secondaryConfig = null;

      if (settings.GenericConnectionType == GenericConnectionTypeId.Serial)
      {
        var comPorts = GetComPortConfig();
        EnableComPorts(comPorts);

        // comPorts[0] is the voice port and is always set, defaulting to AUTO when the file names
        // none; the data port is optional.
        primaryConfig = new SerialConnectionConfig(comPorts[0], 9600, System.IO.Ports.StopBits.Two);
        if (comPorts[1] != null) secondaryConfig = new SerialConnectionConfig(comPorts[1], 9600, System.IO.Ports.StopBits.Two);
      }
      else if (settings.GenericConnectionType == GenericConnectionTypeId.IP)
      {
        // Thrown inside the background task, so it is logged and the adapter stays without a
        // transceiver.
        throw new NotSupportedException();
      }
      else
      {
        throw new GenericRadioException("The connection type specified in the radio settings is invalid.");
      }

      return new GenericRadioConfig(primaryConfig, secondaryConfig);
    }

    private void EnableComPorts(string[] ports)
    {
      foreach (var port in ports)
      {
        // Skips the null data slot and the AUTO default, which contains no "com".
        if (port != null && port.ToLower().Contains("com"))
        {
          EnableComPort(port);
        }
      }
    }

    private void EnableComPort(string port)
    {
      try
      {
        var devcon = new DevConLib.DevCon();
        // Takes the first device whose friendly name contains the port name, ignoring case; COM1
        // also matches a name containing COM10.
        var device = devcon.GetDevices().Where(d => d.FriendlyName.ToLower().Contains(port.ToLower())).FirstOrDefault();
        if (device != null)
        {
          device.Enable();
          FileLog.Debug("Enabled COM port: " + port);
        }
        else
        {
          FileLog.Error("Could not find COM port: " + port);
        }
      }
      catch (Exception ex)
      {
        // Enable failures are only logged, and the port name is still used in the connection
        // config.
        FileLog.Error("Could not enable COM port: " + port);
        FileLog.Error(ex.ToString());
      }
    }

    private string[] GetComPortConfig()
    {
      var comPortConfig = new string[] { "AUTO" , null};

      //Check if ComPortConfig.dat exists
      if (System.IO.File.Exists("ComPortConfig.dat"))
      {
        //Get lines from ComPortConfig.dat
        var lines = System.IO.File.ReadAllLines("ComPortConfig.dat");

        foreach (var line in lines)
        {
          var l = line.ToLower();
          // Needs "com" after the start of the line, e.g. Voice=COM3 gives IndexOf 6 and stores
          // COM3 cut from the original line with its case kept; a later matching line overwrites
          // an earlier one.
          if (l.StartsWith("voice") && l.IndexOf("com") > 0)
          {
            comPortConfig[0] = line.Substring(l.IndexOf("com")).Trim();
          }
          else if (l.StartsWith("data") && l.IndexOf("com") > 0)
          {
            comPortConfig[1] = line.Substring(l.IndexOf("com")).Trim();
          }
        }
      }
      return comPortConfig;
    }

    private Zone[] CreateZones(GenericZone[] zones)
    {
      // Drops zones whose name is empty or only whitespace, converts their channels the same way,
      // and sorts the zones by number.
      return zones.Where(z => !String.IsNullOrEmpty(z.Name.Trim())).Select(z => new Zone(z.Number, z.Name, CreateZones(z.Channels).ToList())).OrderBy(z => z.Number).ToArray();
    }

    private Channel[] CreateZones(GenericChannel[] chans)
    {
      // This CreateZones overload converts channels: those with blank names are dropped and the
      // rest are ordered by number.
      return chans.Where(c => !String.IsNullOrEmpty(c.Name.Trim())).Select(c => new Channel(c.Number, c.Name, c.Type, c.SystemMode, c.RequiresCallAcknowlegement, c.AnalogTransmitAniMode)).OrderBy(c => c.Number).ToArray();
    }

    /// <summary>
    /// Receives the zones built by CreateZones and the object returned by CreateConfigObject.
    /// </summary>
    protected abstract TTransceiverType CreateRadioTransceiver(GenericRadioConfig genericConfig, List<Zone> zones, object config);

    protected abstract IGenericRadioIdConverter CreateRadioIdConverter();

    protected abstract IGenericRadioDisplayConverter CreateRadioDisplayConverter();

    protected abstract IGenericRadioButtonConverter CreateRadioButtonConverter();

    protected abstract object CreateConfigObject(IGenericRadioConfigObject settings);
  }
}
