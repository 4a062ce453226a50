// Stand-in for FMOD Studio and its Unity integration (FMOD, FMOD.Studio, FMODUnity): only what this
// module calls. It knows what StandInBank declares, as a bank would hold it, plays in Unity's time,
// prints a line for each start and stop, and keeps every sound it started in StandInBank.Played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace FMOD
{
	public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_INVALID_PARAM, ERR_EVENT_NOTFOUND }

	public struct ATTRIBUTES_3D
	{
		public Vector3 position;
	}
}

namespace FMOD.Studio
{
	public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

	public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

	public struct PARAMETER_ID
	{
		internal string name;
	}

	public struct PARAMETER_DESCRIPTION
	{
		public string name;
		public PARAMETER_ID id;

		internal PARAMETER_DESCRIPTION(string name)
		{
			this.name = name;
			id = new PARAMETER_ID { name = name };
		}
	}

	public struct EventInstance
	{
		internal StandInBank.Sound sound;

		public bool hasHandle() => sound != null;
		public bool isValid() => sound != null && !sound.Gone;

		public RESULT clearHandle()
		{
			sound = null;
			return RESULT.OK;
		}

		public RESULT start() => Do(s => s.Start());
		public RESULT stop(STOP_MODE mode) => Do(s => s.Stop());
		public RESULT release() => Do(s => s.Release());
		public RESULT setPaused(bool paused) => Do(s => s.Paused = paused);
		public RESULT set3DAttributes(ATTRIBUTES_3D attributes) => Do(s => s.Position = attributes.position);

		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			state = isValid() ? sound.State : PLAYBACK_STATE.STOPPED;
			return Do(s => {});
		}

		public RESULT getDescription(out EventDescription description)
		{
			description = new EventDescription { data = isValid() ? sound.Data : null };
			return Do(s => {});
		}

		public RESULT setParameterByID(PARAMETER_ID id, float value)
		{
			if (isValid() && !sound.Data.Parameters.Contains(id.name))
				return RESULT.ERR_INVALID_PARAM;
			return Do(s => s.Parameters[id.name] = value);
		}

		private RESULT Do(Action<StandInBank.Sound> action)
		{
			if (!isValid())
				return RESULT.ERR_INVALID_HANDLE;
			action(sound);
			return RESULT.OK;
		}
	}

	public struct EventDescription
	{
		internal StandInBank.EventData data;

		public RESULT getParameterDescriptionCount(out int count)
		{
			count = data?.Parameters.Length ?? 0;
			return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		public RESULT getParameterDescriptionByIndex(int index, out PARAMETER_DESCRIPTION parameter)
		{
			var valid = data != null && index >= 0 && index < data.Parameters.Length;
			parameter = valid ? new PARAMETER_DESCRIPTION(data.Parameters[index]) : default;
			return valid ? RESULT.OK : RESULT.ERR_INVALID_PARAM;
		}
	}

	public struct Bus
	{
		internal StandInBank.Mixer mixer;

		public bool isValid() => mixer != null;
		public RESULT setVolume(float volume) => mixer.Use(m => m.Volume = volume);
		public RESULT setMute(bool mute) => mixer.Use(m => m.Mute = mute);

		public RESULT getVolume(out float volume)
		{
			volume = mixer?.Volume ?? 0f;
			return mixer.Use(m => {});
		}

		public RESULT getMute(out bool mute)
		{
			mute = mixer?.Mute ?? false;
			return mixer.Use(m => {});
		}

		public RESULT stopAllEvents(STOP_MODE mode)
		{
			return mixer.Use(m =>
			{
				foreach (var sound in StandInBank.Live.Where(s => s.Data.Bus == m.Path).ToArray())
					sound.Stop();
			});
		}
	}

	public struct VCA
	{
		internal StandInBank.Mixer mixer;

		public bool isValid() => mixer != null;
		public RESULT setVolume(float volume) => mixer.Use(m => m.Volume = volume);

		public RESULT getVolume(out float volume)
		{
			volume = mixer?.Volume ?? 0f;
			return mixer.Use(m => {});
		}
	}

	// The Studio system: here it holds the global parameters.
	public struct System
	{
		public RESULT setParameterByName(string name, float value)
		{
			if (!StandInBank.Globals.TryGetValue(name, out var parameter))
				return RESULT.ERR_EVENT_NOTFOUND;
			parameter.Value = value;
			return RESULT.OK;
		}

		public RESULT getParameterByName(string name, out float value)
		{
			value = StandInBank.Globals.TryGetValue(name, out var parameter) ? parameter.Value : 0f;
			return parameter != null ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
		}

		public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
		{
			parameter = new PARAMETER_DESCRIPTION(name);
			return StandInBank.Globals.ContainsKey(name) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
		}

		public RESULT getParameterLabelByName(string name, int labelIndex, out string label)
		{
			label = null;
			if (!StandInBank.Globals.TryGetValue(name, out var parameter))
				return RESULT.ERR_EVENT_NOTFOUND;
			if (labelIndex < 0 || labelIndex >= parameter.Labels.Length)
				return RESULT.ERR_INVALID_PARAM;
			label = parameter.Labels[labelIndex];
			return RESULT.OK;
		}
	}
}

namespace FMODUnity
{
	public struct EventReference
	{
		public Guid Guid;

		public bool IsNull => Guid == Guid.Empty;
	}

	[Serializable]
	public class ParamRef
	{
		public string Name;
		public float Value;

		public PARAMETER_ID ID => new PARAMETER_ID { name = Name };
	}

	public sealed class ParamRefAttribute : Attribute {}

	public static class RuntimeUtils
	{
		public static ATTRIBUTES_3D To3DAttributes(this Vector3 position) => new ATTRIBUTES_3D { position = position };
	}

	public class RuntimeManager : MonoBehaviour
	{
		private static RuntimeManager _instance;

		public static FMOD.Studio.System StudioSystem => default;

		// A sound starts at the next update, as in FMOD, so what is set on it in this frame applies.
		public static EventInstance CreateInstance(EventReference reference)
		{
			if (_instance == null)
			{
				_instance = new GameObject(nameof(RuntimeManager)).AddComponent<RuntimeManager>();
				_instance.StartCoroutine(Updates());
			}
			if (!StandInBank.Events.TryGetValue(reference.Guid, out var data))
				return default;
			var sound = new StandInBank.Sound(data);
			StandInBank.Live.Add(sound);
			return new EventInstance { sound = sound };
		}

		public static Bus GetBus(string path) => new Bus { mixer = StandInBank.Buses.GetValueOrDefault(path) };
		public static VCA GetVCA(string path) => new VCA { mixer = StandInBank.Vcas.GetValueOrDefault(path) };

		private static IEnumerator Updates()
		{
			while (true)
			{
				yield return null;
				StandInBank.Update();
			}
		}
	}

	public class StudioEventEmitter : MonoBehaviour
	{
		private EventInstance _instance;

		public EventReference EventReference;
		public ParamRef[] Params = new ParamRef[0];

		public EventInstance EventInstance => _instance;

		// The stand-in looks the event up when it creates the instance.
		public void Lookup() {}

		// Plays at this transform with Params; playing again restarts.
		public void Play()
		{
			if (IsPlaying())
				_instance.stop(STOP_MODE.IMMEDIATE);
			_instance.release();
			_instance = RuntimeManager.CreateInstance(EventReference);
			_instance.set3DAttributes(transform.position.To3DAttributes());
			foreach (var param in Params.Where(p => p != null))
				_instance.setParameterByID(param.ID, param.Value);
			_instance.start();
		}

		public void Stop() => _instance.stop(STOP_MODE.ALLOWFADEOUT);

		public bool IsPlaying()
		{
			_instance.getPlaybackState(out var state);
			return state != PLAYBACK_STATE.STOPPED;
		}

		public void SetParameter(PARAMETER_ID id, float value) => _instance.setParameterByID(id, value);
	}

	// The stand-in's own: what the banks hold, declared by the example or a test, and what plays.
	public static class StandInBank
	{
		internal static readonly Dictionary<Guid, EventData> Events = new Dictionary<Guid, EventData>();
		internal static readonly Dictionary<string, Mixer> Buses = new Dictionary<string, Mixer>();
		internal static readonly Dictionary<string, Mixer> Vcas = new Dictionary<string, Mixer>();
		internal static readonly Dictionary<string, GlobalParameter> Globals = new Dictionary<string, GlobalParameter>();
		internal static readonly List<Sound> Live = new List<Sound>();
		private static float _lastUpdate;

		public static List<Sound> Played { get; } = new List<Sound>();

		// A length of 0 or less loops until stopped.
		public static EventReference Event(string path, float length, string bus = null, params string[] parameters)
		{
			var data = new EventData { Path = path, Length = length, Bus = bus, Parameters = parameters };
			Events[data.Guid] = data;
			return new EventReference { Guid = data.Guid };
		}

		public static void Bus(string path) => Buses[path] = new Mixer { Path = path };
		public static void VCA(string path) => Vcas[path] = new Mixer { Path = path };
		public static void Global(string name, params string[] labels) => Globals[name] = new GlobalParameter { Labels = labels };

		public static void Clear()
		{
			Live.ForEach(s => s.Gone = true);
			Live.Clear();
			Played.Clear();
			Events.Clear();
			Buses.Clear();
			Vcas.Clear();
			Globals.Clear();
		}

		internal static void Update()
		{
			var delta = Time.time - _lastUpdate;
			_lastUpdate = Time.time;
			foreach (var sound in Live.ToArray())
			{
				if (sound.State == PLAYBACK_STATE.STARTING)
				{
					sound.State = PLAYBACK_STATE.PLAYING;
					Played.Add(sound);
					Print("start", sound);
				}
				else if (sound.State == PLAYBACK_STATE.PLAYING && !sound.Paused && (sound.Elapsed += delta) >= sound.Data.Length && sound.Data.Length > 0)
				{
					sound.Stop();
				}
			}
		}

		private static void Print(string what, Sound sound)
		{
			var parameters = string.Concat(sound.Parameters.Select(p => $" {p.Key}={p.Value.ToString(CultureInfo.InvariantCulture)}"));
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[FMOD {0,5:0.00}s] {1} {2} at {3}{4}", Time.time, what, sound.Path, sound.Position, parameters));
		}

		public sealed class Sound
		{
			internal readonly EventData Data;
			internal bool Released, Gone;
			internal float Elapsed;

			internal Sound(EventData data) => Data = data;

			public string Path => Data.Path;
			public Vector3 Position { get; internal set; }
			public Dictionary<string, float> Parameters { get; } = new Dictionary<string, float>();
			public bool Paused { get; internal set; }
			public PLAYBACK_STATE State { get; internal set; } = PLAYBACK_STATE.STOPPED;

			internal void Start()
			{
				State = PLAYBACK_STATE.STARTING;
				Elapsed = 0f;
			}

			// A sound stopped before it started was never heard, so only a playing one is printed.
			internal void Stop()
			{
				if (State == PLAYBACK_STATE.PLAYING)
					Print("stop", this);
				State = PLAYBACK_STATE.STOPPED;
				Gone |= Released;
				if (Gone)
					Live.Remove(this);
			}

			internal void Release()
			{
				Released = true;
				if (State == PLAYBACK_STATE.STOPPED)
					Stop();
			}
		}

		internal sealed class EventData
		{
			public readonly Guid Guid = Guid.NewGuid();
			public string Path, Bus;
			public float Length;
			public string[] Parameters;
		}

		internal sealed class Mixer
		{
			public string Path;
			public float Volume = 1f;
			public bool Mute;
		}

		internal sealed class GlobalParameter
		{
			public string[] Labels;
			public float Value;
		}
	}

	internal static class MixerExtensions
	{
		public static RESULT Use(this StandInBank.Mixer mixer, Action<StandInBank.Mixer> action)
		{
			if (mixer == null)
				return RESULT.ERR_INVALID_HANDLE;
			action(mixer);
			return RESULT.OK;
		}
	}
}
