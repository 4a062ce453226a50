/*
 * Serializable description of an FMOD event and its parameter values, plus extension helpers that
 * apply such data to emitters and event instances. The instance helpers place an event in 3D from
 * an SAudioContext and copy the context's named parameter values onto it, using a pooled list of
 * the event's parameter descriptions that the caller disposes.
 */
using System;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using SelvoRo;
using UnityEngine;

namespace SelvoRo.Audio
{

	[Serializable]
	public class FmodAudioEventHandle
	{
		[SerializeField]
		private EventReference _event;

		[HideInInspector] 
		[SerializeField] 
		private ParamRef[] _params;

		public EventReference Event { get => _event; set => _event = value; }

		public ParamRef[] Params { get => _params; set => _params = value; }
	}

	public static class FmodAudioEventHandleExtensions
	{
		/// <summary>
		/// A playing emitter given a different event switches to it and restarts; a playing emitter
		/// given the same event keeps playing and receives the new parameter values live; an idle
		/// emitter only stores the event and parameters for its next start.
		/// </summary>
		public static StudioEventEmitter SetHandle(this StudioEventEmitter emitter, FmodAudioEventHandle handle)
		{
			if (emitter.IsPlaying())
			{
				if (!emitter.EventReference.Equals(handle.Event))
				{
					emitter.EventReference = handle.Event;
					emitter.Params = handle.Params;
					emitter.Play();
				}
				else
				{
					emitter.EventReference = handle.Event;
					emitter.Params = handle.Params;
					foreach (var param in handle.Params)
					{
						emitter.SetParameter(param.ID, param.Value);
					}
				}
			}
			else
			{
				emitter.EventReference = handle.Event;
				emitter.Params = handle.Params;
			}

			return emitter;

		}

		/// <summary>
		/// True for a null AudioEvent, a null inner handle, or an FMOD reference whose IsNull
		/// reports it unset.
		/// </summary>
		public static bool IsNullOrEmpty(this AudioEvent audioEvent)
		{
			if (audioEvent.IsNull() || audioEvent.Event == null)
				return true;

			return audioEvent.Event.Event.IsNull;
		}

		public static void SetUp(this EventInstance eventInstance, SAudioContext context)
		{
			eventInstance.SetTransform(context);
			eventInstance.SetParameters(context.parameters.Dictionary);
		}
		
		public static void SetTransform(this EventInstance eventInstance, SAudioContext context)
		{
			var pos = context.transform.IsNotNull() ? context.transform.position : context.worldPosition;
			pos += context.offset;
			eventInstance.set3DAttributes(pos.To3DAttributes());
		}

		public static PoolableList<PARAMETER_DESCRIPTION> PoolParameters(this EventInstance eventInstance, out List<PARAMETER_DESCRIPTION> parameters)
		{
			eventInstance.getDescription(out var eventDescription);
			return eventDescription.PoolParameters(out parameters);
		}
		
		/// <summary>
		/// The list is filled with one description per event parameter, in index order; callers
		/// dispose the returned wrapper, as SetParameters does through using.
		/// </summary>
		public static PoolableList<PARAMETER_DESCRIPTION> PoolParameters(this EventDescription eventDescription, out List<PARAMETER_DESCRIPTION> parameters)
		{
			var poolableParameters = PoolableList<PARAMETER_DESCRIPTION>.Pool(out parameters);
			
			eventDescription.getParameterDescriptionCount(out var parameterCount);

			for (var i = 0; i < parameterCount; i++)
			{
				eventDescription.getParameterDescriptionByIndex(i, out var parameter);
				parameters.Add(parameter);
			}

			return poolableParameters;
		}
		
		/// <summary>
		/// Only names present both in the event and in the dictionary are set. Example: values
		/// {Speed: 0.5, Rain: 1} on an event with Speed and Surface set only Speed, and Surface
		/// keeps its own value.
		/// </summary>
		public static void SetParameters(this EventInstance eventInstance, Dictionary<string, float> parameterValues)
		{
			using var _ = eventInstance.PoolParameters(out var parameters);
			
			foreach (var parameter in parameters)
			{
				if (parameterValues.TryGetValue(parameter.name, out var value))
				{
					eventInstance.setParameterByID(parameter.id, value);
				}
			}
		}
	}
}
