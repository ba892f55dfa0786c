/*
 * List<T> extended with stack, queue and rotation helpers and with Added and Deleted
 * notifications, raised by hiding base members with new. Because hidden members are not virtual,
 * notifications fire only through a PList<T>-typed reference; through a List<T> reference the base
 * members run silently. Insert and InsertRange raise nothing, so Push, Enqueue and the array
 * constructor add items without Added, while removals go through RemoveAt or RemoveRange and
 * report each item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Common.UIFrame.Control.List;

public class PList<T> : List<T>
{
	public delegate void _Added(T val);

	public delegate void _Changed(T oldvalue, T newvalue);

	public delegate void _Deleted(T val);

	private _Added added;

	private _Deleted deleted;

	private _Changed changed;

	public new T this[int index]
	{
		get
		{
			return base[index];
		}
		set
		{
			base[index] = value;
		}
	}

	public PList(PList<T> val)
		: base(val)
	{
	}

	public PList()
	{
	}

	public PList(List<T> val)
		: base(val)
	{
	}

	public void Push(T val)
	{
		Insert(Count, val);
	}

	/// <summary>
	/// Removes and returns the last item, raising Deleted; on an empty list the indexer throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public T Pop()
	{
		T result = this[Count - 1];
		RemoveAt(Count - 1);
		return result;
	}

	public void InsertAtFirst(T v)
	{
		Insert(0, v);
	}

	public void Enqueue(T val)
	{
		Insert(Count, val);
	}

	public T DeEnqueue()
	{
		T result = this[0];
		RemoveAt(0);
		return result;
	}

	public PList(T[] val)
	{
		foreach (T item in val)
		{
			Insert(Count, item);
		}
	}

	public T Start
	{
		get
		{
			return this[0];
		}
		set
		{
			this[0] = value;
		}
	}

	public T End
	{
		get
		{
			return this[Count - 1];
		}
		set
		{
			this[Count - 1] = value;
		}
	}

	/// <summary>
	/// Rotates left by offset, e.g. [a,b,c,d] with 1 becomes [b,c,d,a]; the copied front goes
	/// through the List&lt;T&gt; AddRange overload, so Added fires once, then Deleted fires for
	/// each moved item.
	/// </summary>
	public void Scroll(int offset)
	{
		AddRange(GetRange(0, offset));
		RemoveRange(0, offset);
	}

	/// <summary>
	/// Raises Added once, with only the first appended item, unlike the IEnumerable overload, which
	/// raises it per item through Add.
	/// </summary>
	public new void AddRange(List<T> val)
	{
		if (val == null || val.Count == 0)
		{
			return;
		}
		foreach (T item in val)
		{
			base.Add(item);
		}
		this.added?.Invoke(val[0]);
	}

	public new void AddRange(PList<T> val)
	{
		if (val == null || val.Count == 0)
		{
			return;
		}
		foreach (T item in val)
		{
			base.Add(item);
		}
		this.added?.Invoke(val[0]);
	}

	public new void AddRange(IEnumerable<T> val)
	{
		if (val == null)
		{
			return;
		}
		foreach (T item in val)
		{
			Add(item);
		}
	}

	public new void Add(T val)
	{
		base.Add(val);
		this.added?.Invoke(val);
	}

	public new void Insert(int index, T val)
	{
		base.Insert(index, val);
	}

	public new void InsertRange(int index, IEnumerable<T> collection)
	{
		base.InsertRange(index, collection);
	}

	public new void RemoveAt(int index)
	{
		T val = this[index];
		base.RemoveAt(index);
		this.deleted?.Invoke(val);
	}

	public new void RemoveRange(int index, int count)
	{
		if (count == 0)
		{
			return;
		}
		// Deleted is raised for every item before the base removal, so handlers still find those
		// items in the list.
		for (int i = index; i < index + count; i++)
		{
			T val = this[i];
			this.deleted?.Invoke(val);
		}
		base.RemoveRange(index, count);
	}

	public new void RemoveRange(IEnumerable<T> collection)
	{
		if (!collection.Any())
		{
			return;
		}
		foreach (T item in collection)
		{
			this.deleted?.Invoke(item);
		}
		base.RemoveRange(IndexOf(collection.ToPList().Start), IndexOf(collection.ToPList().End) - IndexOf(collection.ToPList().Start) + 1);
	}

	public new void RemoveRange(List<T> val)
	{
		int count = val.Count;
		RemoveRange(IndexOf(val.FirstOrDefault()), count);
	}

	public new void Remove(T val)
	{
		// Only the first equal item is removed; an absent item gives index -1, which the indexer
		// inside RemoveAt rejects with ArgumentOutOfRangeException.
		int index = IndexOf(val);
		RemoveAt(index);
	}

	public new void Clear()
	{
		// Copies first because each Remove shifts the remaining items; removing one by one raises
		// Deleted for every element.
		T[] snapshot = new T[Count];
		for (int i = 0; i < Count; i++)
		{
			snapshot[i] = this[i];
		}
		for (int j = 0; j < snapshot.Length; j++)
		{
			Remove(snapshot[j]);
		}
	}

	public event _Added Added
	{
		add
		{
			added = (_Added)Delegate.Combine(added, value);
		}
		remove
		{
			added = (_Added)Delegate.Remove(added, value);
		}
	}

	public event _Deleted Deleted
	{
		add
		{
			deleted = (_Deleted)Delegate.Combine(deleted, value);
		}
		remove
		{
			deleted = (_Deleted)Delegate.Remove(deleted, value);
		}
	}

	public event _Changed Changed
	{
		add
		{
			changed = (_Changed)Delegate.Combine(changed, value);
		}
		remove
		{
			changed = (_Changed)Delegate.Remove(changed, value);
		}
	}
}
