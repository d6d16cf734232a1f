/*
 * Wraps a private Dictionary and passes every read straight to it. Each mutating call first
 * changes the dictionary, then raises CollectionChanged, then PropertyChanged for "Keys" and
 * "Values", so bound views can refresh. Events fire only after the backing operation succeeds: a
 * duplicate key in Add throws before any event, and a Remove or Clear that changes nothing raises
 * none. Handlers are invoked directly on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections;
using System.Windows;

namespace ValneTia.Windows.Collections
{
	public class ObservableDictionary<TKey, TValue> : 
		IDictionary<TKey, TValue> , 
		INotifyCollectionChanged, 
		INotifyPropertyChanged
	{
		#region Backing Dictionary
		/// <summary>
		/// All state lives here; the enumerator, Keys, Values, CopyTo and Count all expose this
		/// dictionary's contents unchanged.
		/// </summary>
		private readonly IDictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();
		#endregion

		#region INotifyPropertyChanged/NotifyCollectionChanged implementation.

		/// <summary>
		/// Occurs when a collection has changed.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Occurs when a property value has changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region IEnumerable<KeyValuePair<TKey,TValue>> Members

		/// <summary>
		/// Enumerates the backing dictionary directly, so changing this object during enumeration
		/// fails as it would on a Dictionary.
		/// </summary>
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return _dictionary.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region ICollection<KeyValuePair<TKey,TValue>> Members

		/// <summary>
		/// A pair whose key already exists throws from the backing dictionary before either event
		/// is raised.
		/// </summary>
		public void Add(KeyValuePair<TKey, TValue> item)
		{
			_dictionary.Add(item);
			// Actions are raised without indices, so listeners have to reread the whole
			// collection.
			if (CollectionChanged != null)
				CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs("Keys"));
				PropertyChanged(this, new PropertyChangedEventArgs("Values"));
			}
		}

		public void Clear()
		{
			// The count is taken first because after Clear there is no way to tell whether
			// anything was removed; clearing an empty dictionary raises no events.
			int countBefore = _dictionary.Keys.Count;
			_dictionary.Clear();
			if (countBefore == 0)
				return;
			// Reset is used because the removed items are not listed in the event; listeners
			// rebuild from the now-empty collection.
			if (CollectionChanged != null)
				CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs("Keys"));
				PropertyChanged(this, new PropertyChangedEventArgs("Values"));
			}
		}

		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			return _dictionary.Contains(item);
		}

		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			_dictionary.CopyTo(array, arrayIndex);
		}

		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			// The pair form of Remove matches both key and value, so a key stored with a different
			// value is not removed, and the call returns false with no events.
			bool result = _dictionary.Remove(item);
			if (!result)
				return false;
			if (CollectionChanged != null)
				CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs("Keys"));
				PropertyChanged(this, new PropertyChangedEventArgs("Values"));
			}
			return true;
		}

		public int Count
		{
			get { return _dictionary.Count; }
		}

		public bool IsReadOnly
		{
			get { return _dictionary.IsReadOnly; }
		}

		#endregion

		#region IDictionary<TKey,TValue> Members

		public bool ContainsKey(TKey key)
		{
			return _dictionary.ContainsKey(key);
		}

		public void Add(TKey key, TValue value)
		{
			_dictionary.Add(key, value);
			if (CollectionChanged != null)
				CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value)));
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs("Keys"));
				PropertyChanged(this, new PropertyChangedEventArgs("Values"));
			}

		}

		public bool Remove(TKey key)
		{
			TValue removedValue;
			// The value is read before removal so the Remove event can carry the removed pair; for
			// a missing key it stays default, but the method returns before using it.
			_dictionary.TryGetValue(key, out removedValue);
			bool result = _dictionary.Remove(key);
			if (!result)
				return false;
			if (CollectionChanged != null)
				CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, removedValue)));
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs("Keys"));
				PropertyChanged(this, new PropertyChangedEventArgs("Values"));
			}
			return true;
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			return _dictionary.TryGetValue(key, out value);
		}

		public TValue this[TKey key]
		{
			get
			{
				return _dictionary[key];
			}
			set
			{
				// An unknown key adds a new entry; an equal stored value raises no events.
				TValue oldValue;
				// exists picks the action: setting "a" from 1 to 2 raises Replace with new (a,2)
				// and old (a,1); setting a new key "b" raises Add; setting "a" to 2 again returns
				// early.
				bool exists = _dictionary.TryGetValue(key, out oldValue);
				if (exists && EqualityComparer<TValue>.Default.Equals(oldValue, value))
					return;
				_dictionary[key] = value;
				if (CollectionChanged != null)
					CollectionChanged(this, exists
						? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, oldValue))
						: new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value)));
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("Keys"));
					PropertyChanged(this, new PropertyChangedEventArgs("Values"));
				}
			}
		}

		/// <summary>
		/// Returns the backing dictionary's live key collection rather than a snapshot, which is
		/// why every mutation announces "Keys" as changed.
		/// </summary>
		public ICollection<TKey> Keys
		{
			get { return _dictionary.Keys; }
		}

		public ICollection<TValue> Values
		{
			get { return _dictionary.Values; }
		}

		#endregion
	}
}
