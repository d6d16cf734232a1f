/*
 * Adapts a MotoTrbo controller to the generic radio functions interface. The constructor attaches
 * handlers to the controller's static events, and each handler relays its change as an event that
 * carries only the radio object. Indicator updates are translated into generic ids and split into
 * on/off and gauge updates. Some values mark an indicator as blinking, and a 500 ms timer then
 * toggles it. Zone and channel lists come from the controller, with names and visibility taken
 * from the zones passed in. Commands go out as controller calls or as simulated button presses,
 * which differ for the XPR4000 model.
 */
using mototrbo_lib.XCMP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using mototrbo_lib;
using System.Drawing;

namespace TurboVUi.Radio_Adapters.MotoTrbo
{
	public class MotoTrboFunctions : IRadioFunctions
	{
		#region Events
		public event IRadioDel OnZoneChannelChange;
		public event IRadioDel OnMonitorChange;
		public event IRadioDel OnScanChange;
		public event IRadioDel OnEmergencyChange;
		public event IRadioDel OnPowerLevelChange;
		public event IRadioDel OnDisplayChange;
		public event OnBoolIndicatorUpdateDel OnIndicatorUpdate;
		public event OnIndicatorGaugeUpdateDel OnIndicatorGaugeUpdate;
		#endregion
		#region Member variables
		readonly static Color backColor = Color.White;
		readonly static Color textColor = Color.Black;
		
		/// <summary>
		/// Supplies the current LCD contents and raises the update that drives OnDisplayUpdate.
		/// </summary>
		private RadioDisplayHandler displayHandler;
		private RadioDisplayLine displayTop = new RadioDisplayLine("", MotoTrboFunctions.textColor);
		private RadioDisplayLine displayBottom = new RadioDisplayLine("", MotoTrboFunctions.textColor);
		
		/// <summary>
		/// Configured zones used only to look up names and visibility; the lookups enumerate it, so
		/// the constructor must not pass null.
		/// </summary>
		private Zone[] zones = new Zone[0];
		/// <summary>
		/// Indicators currently blinking, each mapped to its present on/off phase; the timer thread
		/// and the indicator callback both touch it, always under blinkLock.
		/// </summary>
		private Dictionary<IndicatorIdType, bool> blinkStates = new Dictionary<IndicatorIdType, bool>();
		private object blinkLock = new object();
		private MotoTrboRadio iradio;
		/// <summary>
		/// The field holds the only reference to the timer.
		/// </summary>
		private Timer blinkTimer;
		#endregion
		public MotoTrboFunctions(MotoTrboRadio iradio, Zone[] zones)
		{
			this.iradio = iradio;
			this.displayHandler = new RadioDisplayHandler();
			this.zones = zones;
			// The controller is used through static members, so every instance created subscribes
			// its own handlers to the same events.
			Mototrbo_Controller.OnChannelZoneChange += new OnChannelZoneChangeDel(Mototrbo_Controller_OnChannelZoneChange);
			Mototrbo_Controller.OnMonitorStateChange += new OnMonitorStateChangeDel(Mototrbo_Controller_OnMonitorStateChange);
			Mototrbo_Controller.OnScanStateChange += new OnScanStateChangeDel(Mototrbo_Controller_OnScanStateChange);
			Mototrbo_Controller.OnEmergencyStateChange += new OnEmergencyStateChangeDel(Mototrbo_Controller_OnEmergencyStateChange);
			Mototrbo_Controller.OnPwrStateChange += new OnPwrStateChangeDel(Mototrbo_Controller_OnPwrStateChange);
			Mototrbo_Controller.OnIndicatorUpdate += new OnIndicatorUpdateDel(Mototrbo_Controller_OnIndicatorUpdate);
			displayHandler.OnDisplayUpdate += new Action(OnDisplayUpdate);
			
			// The first tick comes after 500 ms and repeats every 500 ms, so a blinking indicator
			// changes phase twice a second.
			this.blinkTimer = new Timer(this.blinkTimer_Tick, null, 500, 500);
		}
		#region Event Handlers
		
		/// <summary>
		/// Inverts the phase of every blinking indicator under the lock and snapshots the result,
		/// then raises the update outside the lock; with nothing blinking, no event is raised.
		/// </summary>
		private void blinkTimer_Tick(object state)
		{
			#region ReWrite: IndicatorBlinkTick
			bool SendBlinks = false;
			IndicatorIdType[] blinkKeys = null;
			bool[] blinkValues = null;
			lock (blinkLock)
			{
				if (blinkStates.Count > 0)
				{
					// Enumerating a copy lets the loop write back through the indexer without
					// changing the collection being enumerated.
					foreach (var key in blinkStates.ToList())
					{
						blinkStates[key.Key] = !key.Value;
					}
					SendBlinks = true;
					// Keys and Values of one dictionary enumerate in the same order, so the two
					// arrays pair up by index.
					blinkKeys = blinkStates.Keys.ToArray();
					blinkValues = blinkStates.Values.ToArray();
				}
			}
			
			// The keys and values are copied together under the lock, so a concurrent indicator
			// update cannot change them between the two ToArray calls.
			if (SendBlinks && OnIndicatorUpdate != null)
				OnIndicatorUpdate(iradio, blinkKeys, blinkValues);
			#endregion
		}
		/// <summary>
		/// Walks the id and value arrays pairwise by index, so values must have at least as many
		/// elements as indicators. Any on/off and gauge results are raised as two separate events,
		/// each only when it has entries.
		/// </summary>
		private void Mototrbo_Controller_OnIndicatorUpdate(INDICATOR_ID[] indicators, byte[] values)
		{
			Dictionary<IndicatorIdType, bool> newInds = new Dictionary<IndicatorIdType, bool>();
			Dictionary<IndicatorIdType, short> newGaugeInds = new Dictionary<IndicatorIdType, short>();
			for (int i = 0; i < indicators.Length; i++)
			{
				IndicatorIdType id = ConvertIndicatorId(indicators[i]);
				byte val = values[i];
				
				// Dropping any existing blink entry first means a later blink code re-adds it with
				// a fresh phase, any other value stops the blinking, and the Add calls below do
				// not meet a key that is already present.
				lock (blinkLock)
				{
					//Make sure to disable blinking if blinking has stopped
					if ((id == IndicatorIdType.ActivityLoBat ||
						id == IndicatorIdType.MenuPrevious ||
						id == IndicatorIdType.MenuNext) &&
						blinkStates.ContainsKey(id))
						blinkStates.Remove(id);
				}

				//Identify if the indicator is actually a gauge setting
				if (id == IndicatorIdType.GaugeChannelSelect ||
					id == IndicatorIdType.GaugeZoneSelect)
				{
					// The raw byte is passed on as the gauge value, e.g. 5 becomes 5. Add throws
					// if the same gauge id appears twice in one update.
					newGaugeInds.Add(id, val);
					continue;
				}

				//Set the indicator blink or on/off state
				bool valBool = val == 0x01;
				// Blink codes go to blinkStates instead of this update. They start with phase
				// true, so the first tick sends off and the next sends on. MenuPrevious with 0x01,
				// by contrast, is sent as steady on.
				if (id == IndicatorIdType.ActivityLoBat && val == 0x08)
				{
					lock (blinkLock)
						blinkStates.Add(id, true);
				}
				else if (id == IndicatorIdType.MenuPrevious && (val == 0x07 || val == 0x03))
				{
					lock (blinkLock)
						blinkStates.Add(id, true);
				}
				else if (id == IndicatorIdType.MenuNext && val == 0x06)
				{
					lock (blinkLock)
						blinkStates.Add(id, true);
				}
				else if(id != IndicatorIdType.Unknown)
					newInds.Add(id, valBool);
			}
			if (OnIndicatorUpdate != null && newInds.Count > 0)
				OnIndicatorUpdate(iradio, newInds.Keys.ToArray(), newInds.Values.ToArray());
			if (OnIndicatorGaugeUpdate != null && newGaugeInds.Count > 0)
				OnIndicatorGaugeUpdate(iradio, newGaugeInds.Keys.ToArray(), newGaugeInds.Values.ToArray());
			
				
		}

		/// <summary>
		/// Rebuilds the lookup table on every call and returns Unknown for any id not in it.
		/// Several names differ across the mapping: MenuOk becomes MenuNext, MenuFrwBwd becomes
		/// MenuPrevious and DownGauge becomes GaugeChannelSelect.
		/// </summary>
		private IndicatorIdType ConvertIndicatorId(INDICATOR_ID indicator)
		{
			IndicatorIdType retId = IndicatorIdType.Unknown;
			var pairs = new Dictionary<INDICATOR_ID, IndicatorIdType>()
				{
					{ INDICATOR_ID.Activity1, IndicatorIdType.Activity1 },
					{ INDICATOR_ID.Activity2, IndicatorIdType.Activity2 },
					{ INDICATOR_ID.Activity3, IndicatorIdType.Activity3 },
					{ INDICATOR_ID.CbForced, IndicatorIdType.CbForced },
					{ INDICATOR_ID.CbGps, IndicatorIdType.CbGps },
					{ INDICATOR_ID.CbHome, IndicatorIdType.CbHome },
					{ INDICATOR_ID.CbOk, IndicatorIdType.CbOk },
					{ INDICATOR_ID.CbPrivate, IndicatorIdType.CbPrivate},
					{ INDICATOR_ID.CbText, IndicatorIdType.CbText},
					{ INDICATOR_ID.MenuOk, IndicatorIdType.MenuNext},
					{ INDICATOR_ID.ActivityLoBat, IndicatorIdType.ActivityLoBat},
					{ INDICATOR_ID.MenuUpDown, IndicatorIdType.MenuUpDown},
					{ INDICATOR_ID.DownGauge, IndicatorIdType.GaugeChannelSelect},
					{ INDICATOR_ID.MenuFrwBwd, IndicatorIdType.MenuPrevious},
					{ INDICATOR_ID.Emergency, IndicatorIdType.Emergency},
					{ INDICATOR_ID.Monitor, IndicatorIdType.Monitor},
					{ INDICATOR_ID.Scan, IndicatorIdType.Scan},
					{ INDICATOR_ID.Aux1, IndicatorIdType.Aux1},
					{ INDICATOR_ID.Aux2, IndicatorIdType.Aux2},
					{ INDICATOR_ID.Aux3, IndicatorIdType.Aux3},
					{ INDICATOR_ID.Aux4, IndicatorIdType.Aux4},
					{ INDICATOR_ID.Aux5, IndicatorIdType.Aux5},
					{ INDICATOR_ID.Aux6, IndicatorIdType.Aux6},
					{ INDICATOR_ID.Aux7, IndicatorIdType.Aux7}
				};

			if (pairs.ContainsKey(indicator))
				retId = pairs[indicator];
			
			return retId;
		}
		#region ReWrite: OnDisplayUpdate
		
		/// <summary>
		/// Runs on each display change. It presses P5 if any line reads "private alert", and MENUOK
		/// if the first line contains "missed"; both can happen in one update. The button presses
		/// are sent before OnDisplayChange is raised, and the event is raised in every case.
		/// </summary>
		private void OnDisplayUpdate()
		{
			RadioLCDDisplay display = displayHandler.GetDisplay();
			
			// The text is lowercased and trimmed before comparing, so " Private Alert " matches,
			// but "private alert!" does not.
			if (display.Lines.Count(l=>l.Text.ToLower().Trim() == "private alert") > 0)
			{
				Mototrbo_Controller.PressButton(PUI_ID.P5, PUI_STATE.SINGLE_CLICK_RELEASE);
			}
			if (display.Lines.Length > 0 && display.Lines[0].Text.ToLower().Contains("missed"))
			{
				Mototrbo_Controller.PressButton(PUI_ID.MENUOK, PUI_STATE.SINGLE_CLICK_RELEASE);
			}

			if (OnDisplayChange != null)
				OnDisplayChange(iradio);
		}
		
		#endregion
		/// <summary>
		/// The handlers below discard the controller's arguments; subscribers read the new state
		/// through the getters, such as GetPowerLevel.
		/// </summary>
		void Mototrbo_Controller_OnPwrStateChange(XCMP_PWR_LEVEL lvl)
		{
			if (OnPowerLevelChange != null)
				OnPowerLevelChange(iradio);
		}

		void Mototrbo_Controller_OnEmergencyStateChange(bool enabled)
		{
			if (OnEmergencyChange != null)
				OnEmergencyChange(iradio);
		}

		void Mototrbo_Controller_OnScanStateChange(bool enabled)
		{
			if (OnScanChange != null)
				OnScanChange(iradio);
		}

		void Mototrbo_Controller_OnMonitorStateChange(bool enabled)
		{
			if (OnMonitorChange != null)
				OnMonitorChange(iradio);
		}

		void Mototrbo_Controller_OnChannelZoneChange(ushort channel, ushort zone)
		{
			if (OnZoneChannelChange != null)
				OnZoneChannelChange(iradio);
		}
		#endregion
		#region Functions
		
		/// <summary>
		/// Returns the configured zone name, or "Zone " plus the id when the zone isn't configured,
		/// e.g. 3 gives "Zone 3". SingleOrDefault throws if two configured zones share an id.
		/// </summary>
		private string GetZoneAlias(ushort zoneId)
		{
			Zone zone = zones.Where(z => z.id == zoneId).SingleOrDefault();
			if (zone != null) return zone.name;
			else return "Zone " + zoneId;
		}

		/// <summary>
		/// Falls back to "Channel " plus the id, e.g. "Channel 12", when either the zone or the
		/// channel isn't configured. A configured zone's channels must not be null.
		/// </summary>
		private string GetChanAlias(ushort zoneId, ushort chanId)
		{
			Zone zone = zones.Where(z => z.id == zoneId).SingleOrDefault();
			if (zone != null)
			{
				Channel chan = zone.channels.Where(c => c.id == chanId).SingleOrDefault();
				if (chan != null)
				{
					return chan.name;
				}
			}
			return "Channel " + chanId;
		}
		/// <summary>
		/// Zones and channels that aren't configured count as visible.
		/// </summary>
		private bool IsZoneVisible(ushort zoneId)
		{
			Zone zone = zones.Where(z => z.id == zoneId).SingleOrDefault();
			if (zone != null) return zone.visible;
			else return true;
		}

		private bool IsChanVisible(ushort zoneId, ushort chanId)
		{
			Zone zone = zones.Where(z => z.id == zoneId).SingleOrDefault();
			if (zone != null)
			{
				Channel chan = zone.channels.Where(c => c.id == chanId).SingleOrDefault();
				if (chan != null)
				{
					return chan.visible;
				}
			}
			return true;
		}

		/// <summary>
		/// Copies the controller's zone list, keeping its ids and channel types but taking names
		/// and visibility from the configured zones. A zone with null channels gets an empty
		/// channel array, and a null controller list yields an empty result.
		/// </summary>
		public Zone[] GetAllMototrboZonesChans()
		{
			List<Zone> retZones = new List<Zone>();
			var allZones = Mototrbo_Controller.Zones;
			if (allZones != null)
			{
				foreach (Zone zone in allZones)
				{
					List<Channel> ztTemp = new List<Channel>();
					if (zone.channels != null)
					{
						foreach (Channel chan in zone.channels)
						{
							string chanAlias = GetChanAlias(zone.id, chan.id);
							bool chanVisible = IsChanVisible(zone.id, chan.id);
							ztTemp.Add(new Channel(chan.id, chanAlias, chanVisible, chan.type));
						}
					}
					string zoneAlias = GetZoneAlias(zone.id);
					bool zoneVisible = IsZoneVisible(zone.id);

					retZones.Add(new Zone(zone.id, zoneAlias, zoneVisible, ztTemp.ToArray()));
				}
			}
			return retZones.ToArray();
		}

		/// <summary>
		/// Leaves out hidden zones together with all their channels, and hidden channels of shown
		/// zones, then converts the rest to the generic zone and channel types.
		/// </summary>
		public RadioZone[] GetAllZonesChans()
		{
			List<RadioZone> retZones = new List<RadioZone>();
			var allZones = GetAllMototrboZonesChans();
			if (allZones != null)
			{
				foreach (Zone zone in allZones)
				{
					if (IsZoneVisible(zone.id))
					{
						List<RadioChannel> ztTemp = new List<RadioChannel>();
						if (zone.channels != null)
						{
							foreach (Channel chan in zone.channels)
							{
								if (IsChanVisible(zone.id, chan.id))
								{
									ztTemp.Add(new RadioChannel(chan.id, chan.name));
								}
							}
						}
						retZones.Add(new RadioZone(zone.id, zone.name, ztTemp.ToArray()));
					}
				}
			}
			return retZones.ToArray();
		}

		/// <summary>
		/// Zone and channel are read from the controller separately, and the channel name is
		/// resolved within that zone.
		/// </summary>
		public RadioChannel GetCurrentChan()
		{
			ushort c_zoneId = Mototrbo_Controller.Zone;
			ushort c_chanId = Mototrbo_Controller.Channel;
			string chanAlias = GetChanAlias(c_zoneId, c_chanId);
			return new RadioChannel(c_chanId, chanAlias);
		}

		/// <summary>
		/// Returns the current zone with an empty channel list; GetAllZonesChans supplies the
		/// channels.
		/// </summary>
		public RadioZone GetCurrentZone()
		{
			ushort c_zoneId = Mototrbo_Controller.Zone;
			string chanAlias = GetZoneAlias(c_zoneId);
			return new RadioZone(c_zoneId, chanAlias, new RadioChannel[0]);
		}

		/// <summary>
		/// The XPR4000 steps channels with the P2 and P3 buttons. Other models use MENU_PREVIOUS
		/// and MENU_NEXT, the same presses PreviousMenuButton and NextMenuButton send for them.
		/// </summary>
		public void ChannelUp()
		{
			if (iradio.MototrboModel == MototrboModel.XPR4000)
				Mototrbo_Controller.PressButton(PUI_ID.P2, PUI_STATE.SINGLE_CLICK_RELEASE);
			else
				Mototrbo_Controller.PressButton(PUI_ID.MENU_PREVIOUS, PUI_STATE.SINGLE_CLICK_RELEASE);
		}

		public void ChannelDown()
		{
			if (iradio.MototrboModel == MototrboModel.XPR4000)
				Mototrbo_Controller.PressButton(PUI_ID.P3, PUI_STATE.SINGLE_CLICK_RELEASE);
			else
				Mototrbo_Controller.PressButton(PUI_ID.MENU_NEXT, PUI_STATE.SINGLE_CLICK_RELEASE);
		}
		
		public void PreviousMenuButton()
		{
			if (iradio.MototrboModel == MototrboModel.XPR4000)
				Mototrbo_Controller.PressButton(PUI_ID.MENU_LEFT, PUI_STATE.SINGLE_CLICK_RELEASE);
			else
				Mototrbo_Controller.PressButton(PUI_ID.MENU_PREVIOUS, PUI_STATE.SINGLE_CLICK_RELEASE);
		}
		public void NextMenuButton()
		{
			if (iradio.MototrboModel == MototrboModel.XPR4000)
				Mototrbo_Controller.PressButton(PUI_ID.MENU_RIGHT, PUI_STATE.SINGLE_CLICK_RELEASE);
			else
				Mototrbo_Controller.PressButton(PUI_ID.MENU_NEXT, PUI_STATE.SINGLE_CLICK_RELEASE);
		}

		public void ZoneUp()
		{
		}

		public void ZoneDown()
		{
		}

		/// <summary>
		/// Each id keeps only its low 16 bits under the default unchecked cast, e.g. 65537 becomes
		/// 1.
		/// </summary>
		public bool SetZoneChan(uint zoneId, uint chanId)
		{
			return Mototrbo_Controller.SetChannelZone((ushort)zoneId, (ushort)chanId);
		}

		public bool SetMonitorMode(bool enabled)
		{
			return Mototrbo_Controller.SetMonitorState(enabled);
		}

		public bool IsMonitorEnabled()
		{
			return Mototrbo_Controller.MonitorEnabled;
		}

		public bool SetScanMode(bool enabled)
		{
			return Mototrbo_Controller.SetScanState(enabled);
		}

		public bool IsScanEnabled()
		{
			return Mototrbo_Controller.ScanEnabled;
		}

		public bool SetEmergencyMode(bool enabled)
		{
			return Mototrbo_Controller.SetEmergencyState(enabled);
		}

		public bool IsEmergencyEnabled()
		{
			return Mototrbo_Controller.EmergencyEnabled;
		}

		/// <summary>
		/// Low maps to LOW, and every other level maps to HIGH.
		/// </summary>
		public bool SetPowerlevel(RadioPowerLevel power)
		{
			return Mototrbo_Controller.SetPwrState(
				(power == RadioPowerLevel.Low) ?
				XCMP_PWR_LEVEL.LOW :
				XCMP_PWR_LEVEL.HIGH);
		}

		/// <summary>
		/// Any controller level other than LOW reads as High.
		/// </summary>
		public RadioPowerLevel GetPowerLevel()
		{
			return (Mototrbo_Controller.PowerLevel == XCMP_PWR_LEVEL.LOW) ?
				RadioPowerLevel.Low :
				RadioPowerLevel.High;
		}

		public RadioLCDDisplay GetRadioDisplay()
		{
			var display = displayHandler.GetDisplay();
			return display;
		}

		/// <summary>
		/// Sets the watchdog's ignition sense state before the restart request and returns the
		/// restart call's result.
		/// </summary>
		public bool RestartRadio()
		{
			Mototrbo_Controller.Watchdog.SetIgnitionSenseState(true);
			return Mototrbo_Controller.RestartRadio();
		}
		#endregion
	}
}
