using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;

namespace ValneTia.Windows.Collections
{
    /// <summary>
    /// Provides extra functionality for the base observable collection class by allowing one element to be marked as selected.
    /// </summary>
    /// <typeparam name="T">The generic type parameter.</typeparam>
    public class SelectableObservableCollection<T> : ObservableCollection<T> , INotifyPropertyChanged, ISortableCollection<T>
        where T : class
    {
        /// <summary>
        /// Raised when the selected item has changed.
        /// </summary>
        public event SelectedItemChangedHandler SelectedItemChanged;

        /// <summary>
        /// Indicates the item that is currently selected.
        /// </summary>
        private T selected_item = null;

        /// <summary>
        /// Creates a new selectable observable collection that is empty.
        /// </summary>
        public SelectableObservableCollection()
            : base()
        {
        }

        /// <summary>
        /// Creates a new selectable observable collection that populates the collection with all of the elements
        /// of the provided collection.
        /// </summary>
        /// <param name="collection">The collection to copy from.</param>
        public SelectableObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Creates a new selectable observable collection that populates the collection with all of the items
        /// of the provided list.
        /// </summary>
        /// <param name="list">The list to copy from.</param>
        public SelectableObservableCollection(List<T> list)
            : base(list)
        {
        }

        /// <summary>
        /// Gets and sets the selectable index of this observable collection.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // Returns -1 when nothing is selected, as long as the collection holds no null
                // entries.
                return IndexOf(SelectedItem);
            }

            set
            {
                // A negative index passes this check and fails in the indexer with
                // ArgumentOutOfRangeException.
                if (value < this.Count)
                {
                    SelectedItem = this[value];
                }
                else
                {
                    throw new Exception("The index provided was outside the bounds of the collection.");
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected item of this collection. Can be null if no item is selected.
        /// </summary>
        public T SelectedItem
        {
            get { return selected_item; }
            set
            {
                if (value != null)
                {
                    // Contains uses the element type's equality, so an equal but different
                    // instance can become the selection.
                    if (Contains(value))
                    {
                        // Selecting the item that is already selected still raises every change
                        // notification.
                        selected_item = value;
                        OnSelectedItemChanged();
                    }
                    else
                    {
                        throw new Exception("The item can't be selected because it isn't part of the collection.");
                    }
                }
                else
                {
                    selected_item = null;
                    OnSelectedItemChanged();
                }
            }
        }

        /// <summary>
        /// The custom event fires before the two PropertyChanged notifications. Both names must
        /// match declared properties, or debug builds fail verification.
        /// </summary>
        private void OnSelectedItemChanged()
        {
            if (SelectedItemChanged != null)
             SelectedItemChanged(this);

            OnPropertyChanged("SelectedIndex");
            OnPropertyChanged("SelectedItem");
        }

        /// <summary>
        /// Moves one item to the position of another.
        /// </summary>
        /// <param name="newItem">The new element that should move to the old element's position.</param>
        /// <param name="oldItem">The old element that should move to the new element's position.</param>
        public void Move(T newItem, T oldItem)
        {
            // This is a move, not a swap. For [A,B,C,D], Move(D, A) gives oldIndex 0 and newIndex
            // 3, and the result is [B,C,D,A]. If either item is missing, its index is -1 and
            // MoveItem throws.
            int oldIndex = IndexOf(oldItem);
            int newIndex = IndexOf(newItem);

            MoveItem(oldIndex, newIndex);
        }

        /// <summary>
        /// Raises the PropertyChanged event for the specified property.
        /// </summary>
        /// <param name="propertyName">The name of the property to raise the change event for.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            VerifyPropertyName(propertyName);

            // Goes through ObservableCollection's own notifier, so listeners subscribe to the base
            // PropertyChanged event.
            base.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Ensures that a property with the specified name exists on this class.
        /// </summary>
        /// <param name="propertyName">The name of the property to verify.</param>
        [DebuggerStepThrough, Conditional("DEBUG")]
        public void VerifyPropertyName(string propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string message = "Invalid property name: " + propertyName;
                if (ThrowOnInvalidPropertyName) throw new Exception(message);
                else Debug.Fail(message);
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not an exception should be thrown when an invalid property name is passed to a class's method.
        /// The default value is false.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName
        {
            // Defaults to false, so a mismatched name raises Debug.Fail instead of throwing.
            get;
            private set;
        }
    }
}
