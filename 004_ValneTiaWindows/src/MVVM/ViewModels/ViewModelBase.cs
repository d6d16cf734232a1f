using ValneTia.MVVM;
using ValneTia.Windows.IO.Serialization;

namespace ValneTia.Windows.MVVM.ViewModels
{
	public abstract class ViewModelBase : PropertyNotifyingObjectBase
	{
		#region Instance Variables
		private string displayName;
		#endregion

		#region Constructors
		protected ViewModelBase()
			: base()
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Returns the user-friendly name of this object.
		/// Child classes can set this property to a new value,
		/// or override it to determine the value on-demand.
		/// </summary>
		public virtual string DisplayName
		{
			get { return displayName; }
			protected set
			{
				displayName = value;
				OnPropertyChanged("DisplayName");
			}
		}
		#endregion

		/// <summary>
		/// Two view models are equal when their DisplayName matches, including when both are null.
		/// </summary>
		public override bool Equals(object obj)
		{
			bool ret = false;
			ViewModelBase view = obj as ViewModelBase;
			if (view != null)
			{
				// GetHashCode is not overridden to match this.
				if (view.DisplayName == DisplayName)
					ret = true;
			}
			return ret;
		}
	}
}
