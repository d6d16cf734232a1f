/*
 * Base view model for a window, holding its menus, visibility and DataContext. Each setter stores
 * the value and then raises a change notice with the property's name.
 */
namespace ValneTia.Windows.MVVM.ViewModels {
    using Menus;

    public class WindowViewModel : WorkspaceViewModel {
        #region Constructor

        public WindowViewModel()
            : base() {
            // The new collection is assigned through the setter, which also raises a Menus change
            // notice.
            this.Menus = new MenuViewModelCollection();
        }

        #endregion

        #region Properties

        public MenuViewModelCollection Menus {
            get { return menus; }
            set {
                menus = value;
                OnPropertyChanged("Menus");
            }
        }
        public bool IsVisible {
            get { return isVisible; }
            set {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        } private bool isVisible;
        public object DataContext {
            get { return dataContext; }
            set {
                dataContext = value;
                OnPropertyChanged("DataContext");
            }
        } private object dataContext;
        #endregion

        #region Private Members
        private MenuViewModelCollection menus;
        #endregion
    }
}
