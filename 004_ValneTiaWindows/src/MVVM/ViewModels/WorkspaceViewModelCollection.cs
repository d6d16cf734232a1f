using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ValneTia.Windows.MVVM.ViewModels
{
    /// <summary>
    /// Provides a collection of workspace view models.
    /// </summary>
    public class WorkspaceViewModelCollection : Collections.SelectableObservableCollection<WorkspaceViewModel>
    {
        private WindowViewModel parent;

        /// <summary>
        /// Creates a new workspace collection.
        /// </summary>
        /// <param name="parent">The parent window view model.</param>
        public WorkspaceViewModelCollection(WindowViewModel parent)
            : base()
        {
            this.parent = parent;

            // Only items added after this line get a parent and a close subscription.
            CollectionChanged += new NotifyCollectionChangedEventHandler(WorkspaceViewModelCollection_CollectionChanged);
        }

        /// <summary>
        /// The event handler for collection chagned.
        /// </summary>
        private void WorkspaceViewModelCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            WorkspaceViewModel item;

            // Replacing an item through an indexer also arrives here, so the new workspace gets
            // the parent and the close handler.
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
                    // A freshly built delegate with the same target and method detaches the
                    // earlier subscription.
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
            // RemoveAt raises a Remove action, which detaches this handler from the closed
            // workspace.
            for (int i = 0; i < this.Count; i++)
                if (ReferenceEquals(this[i], item))
                {
                    this.RemoveAt(i);
                    break;
                }
        }

        /// <summary>
        /// Looks up the first workspace whose DisplayName matches. With no match the index is -1
        /// and the base indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public WorkspaceViewModel this[string name]
        {
            get { return this[GetWorkspaceIndex(name)]; }
            set { this[GetWorkspaceIndex(name)] = value; }
        }

        private int GetWorkspaceIndex(string name)
        {
            int index = -1;

            for (int i = 0; i < this.Count; i++)
                if (this[i].DisplayName == name)
                {
                    index = i;
                    break;
                }

            return index;
        }
    }
}
