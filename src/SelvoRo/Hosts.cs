using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SelvoRo.FSM
{
	/// <summary>
	/// A transition between two states: the FSM runs it as a coroutine and goes on when it ends.
	/// </summary>
	public abstract class TransitionView : MonoBehaviour
	{
		public IEnumerator Run() => GetRun();

		protected abstract IEnumerator GetRun();
	}

	/// <summary>
	/// An asset the FSM tells of each change of the value it listens to.
	/// </summary>
	public abstract class FsmListener<T> : ScriptableObject
	{
		public void OnValueChanged(T value) => Perform(value);

		protected abstract void Perform(T value);
	}
}

namespace SelvoRo.GUI
{
	public abstract class StateComponent : MonoBehaviour
	{
		private void Awake() => StateInit();

		/// <summary>
		/// Called by the GUI when the state is entered (true) or left (false).
		/// </summary>
		public void SetState(bool on)
		{
			if (on)
				StateOn();
			else
				StateOff();
		}

		protected abstract void StateInit();
		protected abstract void StateOn();
		protected abstract void StateOff();
	}

	public static class BlackScreen
	{
		/// <summary>
		/// Raised with true when the black screen shows, and with false when it goes.
		/// </summary>
		public static Action<bool> onLoad;
	}
}

namespace SelvoRo.ValueTarget
{
	/// <summary>
	/// A component that the game feeds values.
	/// </summary>
	public abstract class Target<T> : MonoBehaviour
	{
		public void SetValue(T value) => UpdateTarget(value);

		protected abstract void UpdateTarget(T value);
	}

	public abstract class BoolTarget : Target<bool> {}

	public abstract class SpriteSheetTarget : Target<List<Sprite>> {}

	/// <summary>
	/// A bool set by the game; its listeners hear of each change.
	/// </summary>
	public class BoolTargetGetter : MonoBehaviour
	{
		private bool _value;
		private Action<bool> _listeners;

		public void SetValue(bool value)
		{
			if (_value == value)
				return;
			_value = value;
			_listeners?.Invoke(value);
		}

		internal void Register(Action<bool> callback, bool toggle)
		{
			_listeners -= callback;
			if (toggle)
				_listeners += callback;
		}
	}

	public static class BoolTargetGetterExtensions
	{
		public static void SafeRegister(this BoolTargetGetter getter, object context, Action<bool> callback, bool toggle)
		{
			if (getter.IsNotNull())
				getter.Register(callback, toggle);
		}
	}
}

namespace SelvoRo.References
{
	/// <summary>
	/// A value shared through an asset; its listeners hear of each change.
	/// </summary>
	public class Reference : RentetorScriptableObject
	{
		private object _value;
		private Action _listeners;

		public bool HasValue => _value.IsNotNull();

		public void SetValue(object value)
		{
			if (Equals(_value, value))
				return;
			_value = value;
			_listeners?.Invoke();
		}

		public void Listen(object owner, Action callback, bool toggle)
		{
			_listeners -= callback;
			if (toggle)
				_listeners += callback;
		}
	}
}
