/*
 * A List<T> whose mutating methods raise events, so observers can follow additions, removals and
 * clears. The methods hide List<T>'s with new rather than override them. Calls made through a
 * List<T> or IList<T> reference therefore change the list without raising any event. Destroy only
 * raises OnDestroy and leaves the contents in place.
 */
using System;
using System.Collections.Generic;

namespace quarefen.VSS
{
    [Serializable]
    public abstract class ListModel<T> : List<T>
    {
        public ListModel() : base() { }
        public ListModel(List<T> list) : base(list) { }

        public event Action<T> OnElementRemoved;
        public event Action<T> OnElementAdded;
        public event Action OnClear;
        public event Action OnDestroy;

        public virtual new void Add(T item)
        {
            base.Add(item);
            OnElementAdded?.Invoke(item);
        }

        /// <summary>
        /// Events fire after all items are added, one per item in the collection's order.
        /// </summary>
        public virtual new void AddRange(IEnumerable<T> collection)
        {
            base.AddRange(collection);
            if (OnElementAdded != null)
            {
                foreach (T a in collection)
                {
                    OnElementAdded(a);
                }
            }
        }

        public virtual new void Clear()
        {
            base.Clear();
            OnClear?.Invoke();
        }

        public virtual new bool Remove(T item)
        {
            if (base.Remove(item))
            {
                OnElementRemoved?.Invoke(item);
                return true;
            }

            return false;
        }

        public virtual new int RemoveAll(Predicate<T> match)
        {
            // OnElementRemoved fires inside the predicate, once per match, while base.RemoveAll is
            // still scanning.
            return base.RemoveAll((T item) =>
            {
                if (match(item))
                {
                    OnElementRemoved?.Invoke(item);
                    return true;
                }

                return false;
            });
        }

        public virtual new void RemoveAt(int index)
        {
            // Fires before removal so handlers can still read the element; an index at or past
            // Count skips the event and base.RemoveAt throws.
            if (index < Count) OnElementRemoved?.Invoke(this[index]);
            base.RemoveAt(index);
        }

        public new void RemoveRange(int index, int count)
        {
            if (OnElementRemoved != null)
            {
                // E.g. index 2 with count 3 reports elements 2, 3 and 4 before any of them is
                // removed.
                for (int i = index; i < index + count; i++)
                {
                    OnElementRemoved(this[i]);
                }
            }
            base.RemoveRange(index, count);
        }

		public static implicit operator bool(ListModel<T> listModel)
		{
			return !(listModel == null);
		}

        public virtual void Destroy()
        {
            OnDestroy?.Invoke();
        }
	}
}
