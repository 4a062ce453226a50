/*
 * Wraps an FMOD bus or VCA, found by its path, behind a common interface for applying volume and
 * reading volume and mute. Both handles fetch the FMOD object lazily and fetch it again by path
 * whenever the cached one is invalid.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace SelvoRo.Audio
{
	public abstract class AudioVolumeHandle
	{
		public abstract void ApplyVolume(bool mute, float volume);
		public abstract float GetVolume();
		public abstract bool GetMute();
	}

	[System.Serializable]
	public class FmodAudioBusHandle : AudioVolumeHandle
	{
		[SerializeField]
		private string _path;
		private Bus _bus;
		
		public string Path { get => _path; set => _path = value; }

		private Bus Bus
		{
			get
			{
				if (!_bus.isValid())
					return _bus = RuntimeManager.GetBus(_path);
				return _bus;
			}
		}

		/// <summary>
		/// Muting sets the mute flag and also writes 0, so the stored level is lost; a later unmute
		/// call restores whatever volume it passes.
		/// </summary>
		public override void ApplyVolume(bool mute, float volume)
		{
			var bus = Bus;
			bus.setMute(mute);
			bus.setVolume(mute ? 0f : volume);
		}

		public override float GetVolume()
		{
			Bus.getVolume(out var volume);
			return volume;
		}

		public override bool GetMute()
		{
			Bus.getMute(out var mute);
			return mute;
		}
		
		public void StopAll()
		{
			Bus.stopAllEvents(STOP_MODE.ALLOWFADEOUT);
		}

		private IEnumerable<string> GetBus()
		{
			yield break;
		}
	}

	[System.Serializable]
	public class FmodAudioVCAHandle : AudioVolumeHandle
	{
		[SerializeField]
		private string _path;
		private VCA _vca;

		public string Path { get => _path; set => _path = value; }
		
		private VCA VCA
		{
			get
			{
				if (!_vca.isValid())
					return _vca = RuntimeManager.GetVCA(_path);
				return _vca;
			}
		}

		/// <summary>
		/// A VCA has no mute here: mute is expressed as volume 0, which is why GetMute reports true
		/// for any volume at or below 0.
		/// </summary>
		public override void ApplyVolume(bool mute, float volume)
		{
			var vca = VCA;
			vca.setVolume(mute ? 0f : volume);
		}

		public override float GetVolume()
		{
			VCA.getVolume(out var volume);
			return volume;
		}

		public override bool GetMute()
		{
			return GetVolume() <= 0f;
		}

		private IEnumerable<string> GetVCA()
		{
			yield break;
		}
	}
}
