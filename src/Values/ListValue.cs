using System.Collections.Generic;
using SelvoRo;
using UnityEngine;

namespace Values
{
	/// <summary>
	/// A list held in an asset.
	/// </summary>
	public abstract class ListValue<T> : RentetorScriptableObject
	{
		[SerializeField]
		private List<T> _value;

		public List<T> GetValue => _value;
		public int Count => _value.Count;

		public void SetValue(List<T> value)
		{
			_value = value;
			CallOnValueChanged();
		}

		protected virtual void CallOnValueChanged() {}
	}

	public class SpriteListValue : ListValue<Sprite> {}
}
