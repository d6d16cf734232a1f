using System;
using System.Collections.Generic;
using ValneTia.Windows.Collections;
using System.Collections.Specialized;

namespace ValneTia.Windows.MVVM.ViewModels
{
    /// <summary>
    /// Provides a stack of workspace view models.
    /// </summary>
    public class WorkspaceViewModelStack : ObservableStack<WorkspaceViewModel>
    {
        /// <summary>
        /// Every pushed workspace is given this parent.
        /// </summary>
        private WindowViewModel parent;

        /// <summary>
        /// Creates a new workspace stack.
        /// </summary>
        /// <param name="parent">The parent window view model.</param>
        public WorkspaceViewModelStack(WindowViewModel parent)
            : base()
        {
            this.parent = parent;

            CollectionChanged += new NotifyCollectionChangedEventHandler(WorkspaceViewModelCollection_CollectionChanged);
        }

        /// <summary>
        /// Creates a new workspace stack.
        /// </summary>
        /// <param name="parent">The parent window view model.</param>
        /// <param name="initialCollection">The initial collection to populate this stack with.</param>
        public WorkspaceViewModelStack(WindowViewModel parent, IEnumerable<WorkspaceViewModel> initialCollection)
            : base(initialCollection)
        {
            this.parent = parent;

            CollectionChanged += new NotifyCollectionChangedEventHandler(WorkspaceViewModelCollection_CollectionChanged);
        }

        /// <summary>
        /// The event handler for collection chagned.
        /// </summary>
        private void WorkspaceViewModelCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            WorkspaceViewModel item;

            // Each added workspace gets the parent and a close subscription, so a close request
            // pops it from the stack.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (object newItem in e.NewItems)
                {
                    item = newItem as WorkspaceViewModel;
                    item.RequestClose += new EventHandler(item_RequestClose);
                    item.Parent = parent;
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (object oldItem in e.OldItems)
                {
                    item = oldItem as WorkspaceViewModel;
                    // This removes the earlier subscription because delegates with the same target
                    // and method compare equal.
                    item.RequestClose -= new EventHandler(item_RequestClose);
                }
            }

        }

        /// <summary>
        /// The event handler for a request close command.
        /// </summary>
        private void item_RequestClose(object sender, EventArgs e)
        {
            WorkspaceViewModel item = (WorkspaceViewModel)sender;
            // Only the top workspace may close. Pop removes whatever is on top, and its Remove
            // event detaches the handler. If the sender is not on top, the top item has already
            // been popped before the exception is thrown.
            WorkspaceViewModel verfiedItem = Pop();

            if (verfiedItem != item) throw new InvalidOperationException("The view that was removed from the workspace stack wasn't the one requested.");
        }
    }
}
