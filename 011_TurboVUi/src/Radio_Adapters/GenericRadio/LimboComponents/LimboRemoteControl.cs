/*
 * Stands in for a remote-control component that may not be available yet. While in limbo, or while
 * no real component is set, every call goes to an empty remote control; otherwise calls go to the
 * real one. The availability and emergency events are always re-raised from whichever source is
 * active, so subscribers keep one stable event source when the target changes. SetComponent
 * installs a real component and leaves limbo, and the IsInLimbo setter moves the event hooks
 * between sources.
 */
using System;

namespace TurboVUi.Radio_Adapters.GenericRadio.LimboComponents
{
	// A remote control component that forwards to the real remote control when one is set,
	// and to an "empty" implementation while in limbo.
    public class LimboRemoteControl : IRadioRemoteControl, ILimboComponent, IDisposable
	{
		#region IAVL_All Members

		public event OnAvailabilityChangeDel OnAvailabilityChange;
		public event OnReceiveEmergencyDel OnReceiveEmergency;

		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			if (this.empty is IDisposable)
			{
				((IDisposable)this.empty).Dispose();
			}
			if (this.remote is IDisposable)
			{
				((IDisposable)this.remote).Dispose();
			}
		}

		#endregion

		private IRadioRemoteControl remote;
		/// <summary>
		/// The empty fallback is created once in the constructor and kept for the life of this
		/// object.
		/// </summary>
		private TurboVUi.Radio_Adapters.EmptyAdapter.EmptyRemoteControl empty;

		/// <summary>
		/// Starts true, so even a component passed to the constructor is not used until IsInLimbo
		/// is set to false or SetComponent is called.
		/// </summary>
		private bool isInLimbo;

		public LimboRemoteControl() : this(null) { }
		public LimboRemoteControl(IRadioRemoteControl remote)
		{
            this.isInLimbo = true;
            this.remote = remote;
            this.empty = new TurboVUi.Radio_Adapters.EmptyAdapter.EmptyRemoteControl();

			RegisterEvents();
		}

		#region Helper Methods

		private void UnregisterEvents()
		{
			// Picks the source from the raw flag, not from IsInLimbo, so this must run before the
			// flag is changed in order to detach from the source that was actually hooked.
			var active = this.isInLimbo ? (IRadioRemoteControl)this.empty : this.remote;
			active.OnAvailabilityChange -= new OnAvailabilityChangeDel(component_OnAvailabilityChange);
			active.OnReceiveEmergency -= new OnReceiveEmergencyDel(component_OnReceiveEmergency);
		}

		private void RegisterEvents()
		{
			var active = this.isInLimbo ? (IRadioRemoteControl)this.empty : this.remote;
			active.OnAvailabilityChange += new OnAvailabilityChangeDel(component_OnAvailabilityChange);
			active.OnReceiveEmergency += new OnReceiveEmergencyDel(component_OnReceiveEmergency);
		}

		private void component_OnAvailabilityChange(RadioId radioId, RadioAvailabilityEnum status)
		{
			if (this.OnAvailabilityChange != null)
				this.OnAvailabilityChange(radioId, status);
		}

		private void component_OnReceiveEmergency(IRadio iradio, RadioId radioid)
		{
			if (this.OnReceiveEmergency != null)
				this.OnReceiveEmergency(iradio, radioid);
		}

		#region IAVL_All Members

		public bool RemoteMonitor(uint id)
		{
			return this.IsInLimbo ? empty.RemoteMonitor(id) : remote.RemoteMonitor(id);
		}

		public bool RemoteEnable(uint id)
		{
            return this.IsInLimbo ? empty.RemoteEnable(id) : remote.RemoteEnable(id);
		}

		public bool RemoteDisable(uint id)
		{
			return this.IsInLimbo ? empty.RemoteDisable(id) : remote.RemoteDisable(id);
		}

		public bool RemoteRadioCheck(uint id)
		{
			return this.IsInLimbo ? empty.RemoteRadioCheck(id) : remote.RemoteRadioCheck(id);
		}

		#endregion

		#endregion
		#region ILimboComponent Members

		public bool IsInLimbo
		{
			get
			{
				// A null real component counts as limbo, so the methods below never call through a
				// null reference.
				return this.isInLimbo || this.remote == null;
			}
			set
			{
				// Unhook runs before the flag changes and hook runs after, so the events move from
				// the old active source to the new one.
				UnregisterEvents();
	            isInLimbo = value;
				RegisterEvents();
			}
		}

		public void SetComponent(IRadioRemoteControl component)
		{
			// Detaches the current source before the field is replaced; the IsInLimbo setter then
			// moves the hooks again and attaches to the new component.
			UnregisterEvents(); //Unhook the previous source before it is replaced
			this.remote = component;
			this.IsInLimbo = false;
		}

		#endregion
	}
}
