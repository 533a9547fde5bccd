/*
 * Immutable event data for one collection change: the action, the affected index and the item.
 */
using System;
using System.ComponentModel;

namespace Solveto.Collection
{
	public class CollectionChangeEventArgs<T> : EventArgs
	{
		/// <summary>
		/// Shared Refresh instance with index -1 and a default item, signalling that the whole
		/// collection should be re-read.
		/// </summary>
		static readonly CollectionChangeEventArgs<T> _RefreshAll = new CollectionChangeEventArgs<T>(CollectionChangeAction.Refresh, -1, default(T));
		readonly CollectionChangeAction _Action;
		readonly int _Index;
		readonly T _Item;
		
		public CollectionChangeEventArgs(CollectionChangeAction action, int index, T item)
		{
			_Action = action;
			_Index = index;
			_Item = item;
		}
		
		public CollectionChangeAction Action
		{
			get
			{
				return _Action;
			}
		}
		
		public int Index
		{
			get
			{
				return _Index;
			}
		}
		
		public T Item
		{
			get
			{
				return _Item;
			}
		}
		
		public override string ToString()
		{
			// Refresh prints only the action; others print, for example, Add@3: x.
			switch (_Action)
			{ 
			case CollectionChangeAction.Refresh:
				return _Action.ToString();
			default:
				return string.Format("{0}@{1}: {2}", _Action, _Index, _Item);
			}
		}

		public static CollectionChangeEventArgs<T> RefreshAll { get { return _RefreshAll; } }
	}
}
