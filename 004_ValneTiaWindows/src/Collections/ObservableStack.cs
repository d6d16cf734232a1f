using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;

namespace ValneTia.Windows.Collections
{
    /// <summary>
    /// Provides an observable stack collection that raises collection changed and property changed events.
    /// With this stack the pop and push operations are monitored and events are raised based on the interface contracts.
    /// </summary>
    /// <typeparam name="T">The generic parameter for the stack elements.</typeparam>
    public class ObservableStack<T> : Stack<T>, INotifyCollectionChanged, INotifyPropertyChanged
        where T : class
    {
        /// <summary>
        /// Backs ThrowOnInvalidPropertyName. It defaults to false, so a bad property name triggers
        /// Debug.Fail instead of an exception.
        /// </summary>
        private bool thorwOnInvalidPropertyName;

        /// <summary>
        /// Creates a new observable stack collection.
        /// </summary>
        public ObservableStack()
            : base()
        {
        }

        /// <summary>
        /// Creates a new observable stack collection.
        /// </summary>
        /// <param name="collection">The collection that should initlally be added to the stack.</param>
        public ObservableStack(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Reomves all items from the collection.
        /// </summary>
        public virtual void Clear()
        {
            // Clear, Pop and Push hide Stack<T>'s members instead of overriding them. Calls made
            // through a Stack<T> reference change the stack without raising CollectionChanged.
            base.Clear();
            // Reset carries no items, so listeners must re-read the whole stack.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Pops an item from the stack. If the stack is empty a null item is returned.
        /// </summary>
        /// <returns>The next item on the stack or null if the stack is empty</returns>
        public virtual T Pop()
        {
            T item = null;

            // An empty stack returns null instead of throwing InvalidOperationException as
            // Stack<T>.Pop does. A caller cannot tell an empty stack from a pushed null.
            if (Count > 0)
            {
                item = base.Pop();
                // Raised after the base pop, so handlers already see the reduced Count.
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
            }

            return item;
        }

        /// <summary>
        /// Pushes an item onto the stack.
        /// </summary>
        /// <param name="item">The item to push onto the stack.</param>
        public virtual void Push(T item)
        {
            base.Push(item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
        }

        /// <summary>
        /// The class declares INotifyCollectionChanged, so bindings and direct subscribers to
        /// this event are notified.
        /// </summary>
        public virtual event NotifyCollectionChangedEventHandler CollectionChanged;
        
        /// <summary>
        /// Raises the collection changed event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            RaiseCollectionChanged(e);
        }

        /// <summary>
        /// Raises the collection changed event.
        /// </summary>
        /// <param name="e">The event arguments</param>
        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }

        /// <summary>
        /// An event that is raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event for the specified property.
        /// </summary>
        /// <param name="propertyName">The name of the property to raise the change event for.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // VerifyPropertyName is marked Conditional("DEBUG"), so this call is compiled away in
            // release builds.
            VerifyPropertyName(propertyName);

            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Ensures that a property with the specified name exists on this class.
        /// </summary>
        /// <param name="propertyName">The name of the property to verify.</param>
        [DebuggerStepThrough, Conditional("DEBUG")]
        public void VerifyPropertyName(string propertyName)
        {
            // The name must exactly match a property of the runtime type, including case.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string message = "Invalid property name: " + propertyName;
                if (ThrowOnInvalidPropertyName) throw new Exception(message);
                else Debug.Fail(message);
            }
        }

        /// <summary>
        /// Gets whether an exception should be thrown when an invalid property name is passed to any of the class's methods.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName
        {
            get { return thorwOnInvalidPropertyName; }
            set { thorwOnInvalidPropertyName = value; }
        }
    }
}
