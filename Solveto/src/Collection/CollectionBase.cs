/*
 * Extends the framework Collection<T> with accessors for the first and last item and a Find that
 * return default(T) instead of throwing. AddRange goes through Add, so any override of insertion
 * in a derived class still sees each item. Static helpers turn a sequence into an array or a
 * List<T>.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solveto.Collection
{
	[Serializable()]
	public class CollectionBase<T> : Collection<T>
	{
		public T First
		{
			get
			{
				return (0 < this.Count) ? this[0] : default(T);
			}
		}
		
		public T Last
		{
			get
			{
				var count = this.Count;
				return (0 < count) ? this[count - 1] : default(T);
			}
		}
		
		public void AddRange(IEnumerable<T> list)
		{
			foreach (var item in list)
			{
				this.Add(item);
			}
		}
		
		public T Find(Predicate<T> match)
		{
			foreach (var item in this)
			{
				if (match(item))
				{
					return item;
				}
			}
			// default(T) is also what a matching default-valued item would return, so callers
			// cannot tell "not found" from such a match.
			return default(T);
		}
		
		public void TrimExcess()
		{
			var list = this.Items as List<T>;
			if (null != list)
			{
				list.TrimExcess();
			}
		}
		
		public static T[] ToArray(ICollection<T> collection)
		{
			Logging.ValidateArgumentIsNotNull(collection, "collection");
			var array = new T[collection.Count];
			collection.CopyTo(array, 0);
			return array;
		}
		
		public static List<T> GetList(IEnumerable<T> source, bool forceCopy)
		{
			List<T> list;
			if (!forceCopy)
			{
				// Without forceCopy, a List<T> source is returned as is, so the caller shares that
				// list with its owner.
				list = source as List<T>;
				if (null != list)
				{
					return list;
				}
			}
			var c = source as ICollection<T>;
			// Presizing from ICollection<T>.Count avoids regrowth; a 100-item array gives capacity
			// 100.
			list = null == c ? new List<T>() : new List<T>(c.Count);
			list.AddRange(source);
			return list;
		}
	}
}
