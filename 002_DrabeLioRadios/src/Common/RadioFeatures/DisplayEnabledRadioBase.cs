/*
 * Base for radios with a display: holds a typed display object and menu state that only subclasses
 * can set, and raises DisplayUpdated when a subclass calls OnDisplayUpdated.
 */
using ValneTia.Logging;


namespace DrabeLio.Radios.Common.RadioFeatures
{
	public abstract class DisplayEnabledRadioBase<TDisplayObjectType> : IGenericDisplayEnabledRadio<TDisplayObjectType>
        where TDisplayObjectType : class
	{
		public event DisplayUpdatedHandler DisplayUpdated;

		protected void OnDisplayUpdated()
		{
			// With no subscribers the event is null, so this check makes the call a no-op.
			if (DisplayUpdated != null)
				DisplayUpdated(this);
		}

		public bool IsMenuOpen { get; protected set; }

		public TDisplayObjectType DisplayObject { get; protected set; }

        public object GetDisplay()
        {
            return DisplayObject;
        }

        public abstract bool RefreshDisplay();
        public abstract string[] GetDisplayLines();

        public virtual void ReloadDisplaySession() { }
    }
}
