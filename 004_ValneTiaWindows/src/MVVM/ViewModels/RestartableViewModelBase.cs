/*
 * Tracks whether a view model is running. It starts stopped, and Start and Stop set IsStopped and
 * raise its change notification. Disposing stops a running instance through the virtual Stop, then
 * makes any later Start or Stop throw ObjectDisposedException.
 */
using System;
using ValneTia.MVVM;

namespace ValneTia.Windows.MVVM.ViewModels
{
	public class RestartableViewModelBase<TStartArgType> : ViewModelBase
	{
		#region Instance Variables
		private bool isDisposed;
		private bool isStopped;
		#endregion

		#region Constructors
		public RestartableViewModelBase()
		{
			this.IsStopped = true;
		}
		#endregion

		protected virtual void Start(TStartArgType args)
		{
			if (isDisposed)
				throw new ObjectDisposedException("RestartableObjectBase");
			this.IsStopped = false;
		}

		protected virtual void Stop()
		{
			if (isDisposed)
				throw new ObjectDisposedException("RestartableObjectBase");
			this.IsStopped = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (!this.IsStopped)
				this.Stop();
			isDisposed = true;
		}

		#region Properties
		public bool IsStopped
		{
			get { return isStopped; }
			private set
			{
				this.isStopped = value;
				OnPropertyChanged("IsStopped");
			}
		}
		#endregion
	}
}
