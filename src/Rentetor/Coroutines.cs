using System.Collections;
using SelvoRo;
using UnityEngine;

namespace Rentetor.Helpers.Coroutines
{
	public static class CoroutineHelper
	{
		private static Runner _runner;

		/// <summary>
		/// Runs the routine on a hidden runner object, for code that is no MonoBehaviour.
		/// </summary>
		public static Coroutine Start(IEnumerator routine)
		{
			if (_runner.IsNull())
				_runner = new GameObject(nameof(CoroutineHelper)).AddComponent<Runner>();
			return _runner.StartCoroutine(routine);
		}

		private class Runner : MonoBehaviour {}
	}

	/// <summary>
	/// Waits that many seconds of game time.
	/// </summary>
	public class RentetorWaitForSeconds : CustomYieldInstruction
	{
		private readonly float _end;

		public RentetorWaitForSeconds(float seconds)
		{
			_end = Time.time + seconds;
		}

		public override bool keepWaiting => Time.time < _end;
	}
}
