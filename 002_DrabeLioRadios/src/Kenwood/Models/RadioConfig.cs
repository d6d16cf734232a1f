/*
 * Holds the radio's own ids, reset timers and status codes. The constructors validate them, and
 * private setters keep them read-only afterwards. The long constructor chains to the short one, so
 * the id and timer checks run before any status-code check. Objects built with the short
 * constructor keep the status-code fields at int's default of 0.
 */
using System;
using DrabeLio.Radios.Kenwood.Exceptions;

namespace DrabeLio.Radios.Kenwood.Models
{
	public class RadioConfig
	{
		private int _ownAnalogFleet;
		private int _ownAnalogId;
		private int _ownDigitalId;
		private int _fleetSyncResetTimer;
		private int _nxdnResetTimer;
		private int _analogOnlineStatus;
		private int _analogOfflineStatus;
		private int _digitalOnlineStatus;
		private int _digitalOfflineStatus;
		private int _digitalHornAlertStatus;
		private bool _followChannelSettings;
		
		/// <summary>
		/// All ranges are inclusive: fleet 100 and 349 pass, 99 and 350 throw. Analog ids run
		/// 1000–4999 and digital ids 1–65519. Timers reject only negative values, so 0 and any
		/// large positive value are accepted.
		/// </summary>
		public RadioConfig(int own_analog_fleet, int own_analog_id, int own_digital_id,
			int fleetsync_reset_timer, int nxdn_reset_timer)
		{
			if(own_analog_fleet < 100 || own_analog_fleet > 349)
				throw new ArgumentOutOfRangeException("own_analog_fleet", "Your fleet ID can only be between 100 and 349.");
			
			if(own_analog_id < 1000 || own_analog_id > 4999)
				throw new ArgumentOutOfRangeException("own_analog_id", "Your analog ID can only be between 1000 and 4999.");
			
			if(own_digital_id < 1 || own_digital_id > 65519)
				throw new ArgumentOutOfRangeException("own_digital_id", "Your digital ID can only be between 1 and 65519.");
			
			if(fleetsync_reset_timer < 0)
				throw new ArgumentOutOfRangeException("fleetsync_reset_timer");
			
			if(nxdn_reset_timer < 0)
				throw new ArgumentOutOfRangeException("nxdn_reset_timer");
			
			OwnAnalogFleet = own_analog_fleet;
			// The argument goes into _ownAnalogId through the property spelled OwnAnalogIid.
			OwnAnalogIid = own_analog_id;
			OwnDigitalId = own_digital_id;
			FleetSyncResetTimer = fleetsync_reset_timer;
			NxdnResetTimer = nxdn_reset_timer;
			// Starts false here; the long constructor overwrites it with its own argument after
			// this body runs.
			FollowChannelSettings = false;
		}
		
		/// <summary>
		/// Runs only after the short constructor has validated and stored the ids and timers. If a
		/// check below throws, the object is never returned.
		/// </summary>
		public RadioConfig(int own_analog_fleet, int own_analog_id, int own_digital_id,
			int fleetsync_reset_timer, int nxdn_reset_timer, int analog_online_status,
			int analog_offline_status, int digital_online_status, int digital_offline_status,
			int digital_hornalert_status, bool followChannelSettings) :
			this(own_analog_fleet, own_analog_id, own_digital_id, fleetsync_reset_timer, nxdn_reset_timer)
		{
			// Accepts 10–80 and 87–92. For example 80 and 87 pass, while 81 through 86 throw, as
			// do 9 and 93. The offline check below applies the same rule.
			if(analog_online_status < 10 || analog_online_status > 92 || (analog_online_status > 80 && analog_online_status < 87))
				throw new ArgumentOutOfRangeException("analog_online_status", "Invalid value for analog_online_status. It can only be between 10 and 80 or 87 and 92.");
			
			if(analog_offline_status < 10 || analog_offline_status > 92 || (analog_offline_status > 80 && analog_offline_status < 87))
				throw new ArgumentOutOfRangeException("analog_offline_status", "Invalid value for analog_offline_status. It can only be between 10 and 80 or 87 and 92.");
			
			// 226 is accepted alone, besides 1–207. So 207 and 226 pass, while 0, 208 and 225
			// throw. The offline check below uses the same rule.
			if(digital_online_status != 226 && (digital_online_status < 1 || digital_online_status > 207))
				throw new ArgumentOutOfRangeException("digital_online_status", "Invalid value for digital_online_status. It can only be 226 or between 1 and 207.");
			
			if(digital_offline_status != 226 && (digital_offline_status < 1 || digital_offline_status > 207))
				throw new ArgumentOutOfRangeException("digital_offline_status", "Invalid value for digital_offline_status. It can only be 226 or between 1 and 207.");
			
			// The horn alert code has no range check of its own; only equality with the digital
			// online or offline code is rejected. The online and offline codes are not compared
			// with each other.
			if(digital_hornalert_status == digital_online_status ||
				digital_hornalert_status == digital_offline_status)
				throw new ArgumentException("The Horn Alert status code cannot be the same as the Online and Offline status codes.");
			
			AnalogOnlineStatus = analog_online_status; 
			AnalogOfflineStatus = analog_offline_status;
			DigitalOnlineStatus = digital_online_status;
			DigitalOfflineStatus = digital_offline_status;
			DigitalHornAlertStatus = digital_hornalert_status;
			FollowChannelSettings = followChannelSettings;
		}
		
		public int OwnAnalogFleet
		{ get { return _ownAnalogFleet; } private set { _ownAnalogFleet = value; } }
		
		public int OwnAnalogIid
		{ get { return _ownAnalogId; } private set { _ownAnalogId = value; } }
		
		public int OwnDigitalId
		{ get { return _ownDigitalId; } private set { _ownDigitalId = value; } }
		
		public int FleetSyncResetTimer
		{ get { return _fleetSyncResetTimer; } private set { _fleetSyncResetTimer = value; } }
		
		public int NxdnResetTimer
		{ get { return _nxdnResetTimer; } private set { _nxdnResetTimer = value; } }
		
		public int AnalogOnlineStatus
		{ get { return _analogOnlineStatus; } private set { _analogOnlineStatus = value; } }
		
		public int AnalogOfflineStatus
		{ get { return _analogOfflineStatus; } private set { _analogOfflineStatus = value; } }
		
		public int DigitalOnlineStatus
		{ get { return _digitalOnlineStatus; } private set { _digitalOnlineStatus = value; } }
		
		public int DigitalOfflineStatus
		{ get { return _digitalOfflineStatus; } private set { _digitalOfflineStatus = value; } }
		
		public int DigitalHornAlertStatus
		{ get { return _digitalHornAlertStatus; } private set { _digitalHornAlertStatus = value; } }
		
		public bool FollowChannelSettings
		{ get { return _followChannelSettings; } private set { _followChannelSettings = value; } }
	}
}
