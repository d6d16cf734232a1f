using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace ValneTia.Windows.MVVM.ViewModels.Menus
{
    /// <summary>
    /// Provides a collection that is meant to hold menu view models.
    /// </summary>
    public class MenuViewModelCollection : ObservableCollection<MenuViewModel>
    {
        private DispatcherFrame frame;

        /// <summary>
        /// Shows the menu.
        /// </summary>
        /// <param name="item">The menu to open.</param>
        public void Show(MenuViewModel item)
        {
            // Menus shown without a dialog also end a pending dialog frame when they close.
            item.RequestClose += new EventHandler(item_RequestClose);
            this.Add(item);
        }

        /// <summary>
        /// Displays the menu as a dialog box.
        /// </summary>
        /// <param name="item">The menu to display.</param>
        /// <returns>The dialog result that was set by the user.</returns>
        public DialogResult ShowDialog(MenuViewModel item)
        {
            item.RequestClose += new EventHandler(item_RequestClose);
            this.Add(item);

            // PushFrame blocks this call in a nested message loop until item_RequestClose clears
            // Continue. It must run on a thread with a dispatcher.
            DispatcherFrame previousFrame = frame;
            frame = new DispatcherFrame();
            Dispatcher.PushFrame(frame);
            frame = previousFrame;

            return item.DialogResult;
        }

        /// <summary>
        /// The event handler for a menu close event.
        /// </summary>
        private void item_RequestClose(object sender, EventArgs e)
        {
            if (frame != null)
            {
                // Any menu in this collection that closes ends the current frame, not only the
                // dialog's own menu.
                frame.Continue = false;
                frame = null;
            }

            MenuViewModel item = (MenuViewModel)sender;
            this.Remove(item);
        }
    }
}
