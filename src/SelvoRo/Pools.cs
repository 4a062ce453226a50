using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SelvoRo
{
	public interface IPoolable
	{
		void Prepare();
		void ResetElement();
	}

	/// <summary>
	/// A list lent from a pool; disposing the handle empties the list and returns it.
	/// </summary>
	public sealed class PoolableList<T> : IDisposable
	{
		private static readonly Stack<PoolableList<T>> Unused = new Stack<PoolableList<T>>();
		private readonly List<T> _list = new List<T>();

		public static PoolableList<T> Pool(out List<T> list)
		{
			var pooled = Unused.Count > 0 ? Unused.Pop() : new PoolableList<T>();
			list = pooled._list;
			return pooled;
		}

		public void Dispose()
		{
			_list.Clear();
			Unused.Push(this);
		}
	}

	/// <summary>
	/// A dictionary lent from a pool; Free, or disposing the handle, empties it and returns it.
	/// </summary>
	public sealed class PoolableDictionary<TKey, TValue> : IDisposable
	{
		private static readonly Stack<PoolableDictionary<TKey, TValue>> Unused = new Stack<PoolableDictionary<TKey, TValue>>();

		public Dictionary<TKey, TValue> Dictionary { get; } = new Dictionary<TKey, TValue>();

		public static PoolableDictionary<TKey, TValue> Pool()
		{
			return Unused.Count > 0 ? Unused.Pop() : new PoolableDictionary<TKey, TValue>();
		}

		public static PoolableDictionary<TKey, TValue> Pool(out Dictionary<TKey, TValue> dictionary)
		{
			var pooled = Pool();
			dictionary = pooled.Dictionary;
			return pooled;
		}

		public void Free()
		{
			Dictionary.Clear();
			Unused.Push(this);
		}

		public void Dispose() => Free();
	}

	/// <summary>
	/// A pool of plain objects, one per type.
	/// </summary>
	public static class StaticPooler<T> where T : class, IPoolable, new()
	{
		private static readonly List<T> Unused = new List<T>();
		private static readonly List<T> Used = new List<T>();

		public static T Get() => PoolLists.Take(Unused, Used, () => new T());

		public static T FindUsed(Predicate<T> match) => Used.Find(match);

		internal static void Free(T item) => PoolLists.Return(item, Unused, Used);
	}

	public static class StaticPooler
	{
		public static void Free<T>(T item) where T : class, IPoolable, new() => StaticPooler<T>.Free(item);
	}

	/// <summary>
	/// A pool of clones of a prefab component.
	/// </summary>
	[Serializable]
	public class BehaviourPooler<T> where T : Component, IPoolable
	{
		[SerializeField]
		private T _prefab;

		private List<T> _unused;
		private List<T> _used;

		protected BehaviourPooler(int count)
		{
			_unused = new List<T>(count);
		}

		// Unity's serializer skips the constructor, so the lists are made when first needed.
		private List<T> Unused => _unused ??= new List<T>();
		private List<T> Used => _used ??= new List<T>();

		public T Get()
		{
			Unused.RemoveAll(item => item.IsNull());
			return PoolLists.Take(Unused, Used, () => UnityEngine.Object.Instantiate(_prefab));
		}

		public void Free(T item) => PoolLists.Return(item, Unused, Used);

		public T FindUsed(Predicate<T> match) => Used.Find(match);

		/// <summary>
		/// Destroys every clone, in use or not.
		/// </summary>
		public void Clear()
		{
			foreach (var item in Unused.Concat(Used))
			{
				if (item.IsNotNull())
					UnityEngine.Object.Destroy(item.gameObject);
			}
			Unused.Clear();
			Used.Clear();
		}
	}

	internal static class PoolLists
	{
		internal static T Take<T>(List<T> unused, List<T> used, Func<T> create) where T : IPoolable
		{
			T item;
			if (unused.Count > 0)
			{
				item = unused[unused.Count - 1];
				unused.RemoveAt(unused.Count - 1);
			}
			else
			{
				item = create();
			}
			used.Add(item);
			item.Prepare();
			return item;
		}

		// An item that is not in use is left alone, so freeing twice does no harm.
		internal static void Return<T>(T item, List<T> unused, List<T> used) where T : IPoolable
		{
			if (!used.Remove(item))
				return;
			item.ResetElement();
			unused.Add(item);
		}
	}

	public sealed class DisposableDummy : IDisposable
	{
		public static readonly DisposableDummy Instance = new DisposableDummy();

		public void Dispose() {}
	}
}
