using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace SelvoRo
{
	public static class ObjectExtensions
	{
		/// <summary>
		/// True for null and for a destroyed Unity object.
		/// </summary>
		public static bool IsNull(this object obj) => obj == null || obj is UnityEngine.Object unityObject && unityObject == null;

		public static bool IsNotNull(this object obj) => !obj.IsNull();

		/// <summary>
		/// Null for a destroyed object, so that ?. can be used on it.
		/// </summary>
		public static T Safe<T>(this T obj) where T : UnityEngine.Object => obj == null ? null : obj;

		public static bool IsNullOrEmpty<T>(this ICollection<T> collection) => collection == null || collection.Count == 0;

		/// <summary>
		/// True when both hold the same items in the same order.
		/// </summary>
		public static bool Identical<T>(this IList<T> list, IList<T> other) => other != null && list.SequenceEqual(other);
	}

	public abstract class RentetorScriptableObject : ScriptableObject {}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SafeInitializeOnLoadAttribute : Attribute {}

	public static class StackTraceUtility
	{
		public static List<string> GetStackTraceStringList()
		{
			return new StackTrace(1, true).ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).ToList();
		}
	}

	/// <summary>
	/// Key and value pairs that Unity can serialize, read as a dictionary.
	/// </summary>
	[Serializable]
	public class SerializedDictionary<TKey, TValue, TPair> : IEnumerable<TPair> where TPair : Pair<TKey, TValue>
	{
		[SerializeField]
		private List<TPair> _pairs;

		public bool TryGetValue(TKey key, out TValue value)
		{
			var pair = _pairs.Find(p => EqualityComparer<TKey>.Default.Equals(p.Key, key));
			value = pair != null ? pair.Value : default;
			return pair != null;
		}

		public IEnumerator<TPair> GetEnumerator() => _pairs.GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	[Serializable]
	public class Pair<TKey, TValue>
	{
		[SerializeField]
		private TKey _key;

		[SerializeField]
		private TValue _value;

		public TKey Key => _key;
		public TValue Value => _value;
	}
}

namespace SelvoRo.Generic
{
	[System.Serializable]
	public class SerializedDictionary<TKey, TValue> : SerializedDictionary<TKey, TValue, Pair<TKey, TValue>> {}
}
