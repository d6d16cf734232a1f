/*
 * Holds five on/off radio states (emergency, alert, stun, scan, monitor) and a power level, which
 * subclasses set through the protected setters. Each boolean setter stores the new value and
 * raises its matching event, passing the sender and the value, only when the value actually
 * changes. Writing a state that already holds that value does nothing. ReloadStateSession does
 * nothing here, and subclasses may override it.
 */
using DrabeLio.Radios.Common.DataTypes;

namespace DrabeLio.Radios.Common.RadioFeatures
{
	public abstract class StateEnabledRadioBase : IStateEnabledRadio
	{
		#region Events

		public event RadioStateChangeHandler EmergencyStatusChange;
        public event RadioStateChangeHandler AlertStatusChange;
        public event RadioStateChangeHandler StunStatusChange;
        public event RadioStateChangeHandler ScanStatusChange;
        public event RadioStateChangeHandler MonitorStatusChange;

		#endregion

		private bool isEmergency = false;
		public bool IsEmergency
		{
			get { return isEmergency; }
			protected set
			{
				// The equality check keeps repeated writes silent: setting true twice fires
				// EmergencyStatusChange once. The four setters below follow the same pattern.
				if (isEmergency != value)
				{
					isEmergency = value;

					if (EmergencyStatusChange != null)
						EmergencyStatusChange(this, value);
				}
			}
		}

		private bool isAlerted = false;
		public bool IsAlerted
		{
			get { return isAlerted; }
			protected set
			{
				if (isAlerted != value)
				{
					isAlerted = value;

					if (AlertStatusChange != null)
						AlertStatusChange(this, value);
				}
			}
		}

		private bool isStunned = false;
		public bool IsStunned
		{
			get { return isStunned; }
			protected set
			{
				if (isStunned != value)
				{
					isStunned = value;

					if (StunStatusChange != null)
						StunStatusChange(this, value);
				}
			}
		}

		private bool isScanning = false;
		public bool IsScanning
		{
			get { return isScanning; }
			protected set
			{
				if (isScanning != value)
				{
					isScanning = value;

					if (ScanStatusChange != null)
						ScanStatusChange(this, value);
				}
			}
		}

		private bool isMonitoring = false;
		public bool IsMonitoring
		{
			get { return isMonitoring; }
			protected set
			{
				if (isMonitoring != value)
				{
					isMonitoring = value;

					if (MonitorStatusChange != null)
						MonitorStatusChange(this, value);
				}
			}
		}

		/// <summary>
		/// Unlike the boolean states, PowerLevel has no change event and is stored as given.
		/// </summary>
		private RadioPowerLevel powerLevel;
		public RadioPowerLevel PowerLevel
		{
			get { return powerLevel; }
			protected set { powerLevel = value; }
		}

		public virtual void ReloadStateSession() { }
	}
}
