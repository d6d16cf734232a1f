/*
 * Abstract base for workspace view models. It offers a close command that raises RequestClose, a
 * Parent window reference, and an equality test that combines Parent with the base class's Equals.
 */
using System;
using System.Linq;

namespace ValneTia.Windows.MVVM.ViewModels {
    public abstract class WorkspaceViewModel : ViewModelBase {
        private RelayCommand _closeCommand;

        #region Constructors
        protected WorkspaceViewModel() {
        }
        #endregion    
        
        #region Properties
        public WindowViewModel Parent {
            get { return parent; }
            set { parent = value; }
        } private WindowViewModel parent;
        #endregion

        #region Commands

        public RelayCommand CloseCommand {
            get {
                // The command is created on first access and reused afterwards; executing it
                // ignores its parameter and raises RequestClose.
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand(param => this.OnRequestClose());

                return _closeCommand;
            }
        }

        #endregion

        #region Events

        // Raised when this workspace should be removed from the UI.
        public event EventHandler RequestClose;

        #endregion // Events

        #region Private Helper
        protected void OnRequestClose() {
            var handler = this.RequestClose;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Returns true only when obj is a WorkspaceViewModel whose Parent compares equal with ==
        /// and base.Equals also returns true. Two workspaces with the same Parent still compare
        /// unequal when base.Equals returns false.
        /// </summary>
        public override bool Equals(object obj) {
            bool equal = false;
            WorkspaceViewModel other = obj as WorkspaceViewModel;
            if (other != null && other.Parent == Parent) {
                equal = true;
            }

            if (!base.Equals(obj)) {
                 equal = false;
            }

            return equal;
        }
        #endregion
    }
}
