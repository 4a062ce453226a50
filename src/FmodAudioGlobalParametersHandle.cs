/*
 * Sets one named global FMOD Studio parameter to a stored value and logs the returned FMOD result
 * as an error when the call does not return OK.
 */
using System;
using FMOD;
using FMODUnity;
using UnityEngine;

namespace SelvoRo.Audio
{
	[Serializable]
	public class FmodAudioGlobalParametersHandle
	{
		[ParamRef]
		[SerializeField]
		private string _name;

		[SerializeField]
		private float _value;

		public string Param { get => _name; set => _name = value; }

		public float Value { get => _value; set => _value = value; }
		
		public void ApplyParameter()
		{
			var ret = RuntimeManager.StudioSystem.setParameterByName(_name, _value);
			if(ret != RESULT.OK )
			{
				Debug.LogError($"[FMOD] StudioGlobalParameterTrigger failed to set parameter {_name} : result = {ret}");
			}
		}
	}
}
