/*
 * Keeps a window's tabs in the inherited DataContext, so Tabs and DataContext are one value. The
 * getter's cast needs DataContext to hold a WorkspaceViewModelCollection or null.
 */
namespace ValneTia.Windows.MVVM.ViewModels {
    public class TabbedWindowViewModel : WindowViewModel {
        #region Constructor

        public TabbedWindowViewModel()
            : base() {
            Tabs = new WorkspaceViewModelCollection(this);
        }

        #endregion

        #region Properties

        public WorkspaceViewModelCollection Tabs {
            get { return (WorkspaceViewModelCollection)DataContext; }
            set {
                DataContext = value;
                OnPropertyChanged("Tabs");
            }
        }

        #endregion
    }
}
