/*
 * When the displayed sprite sheet changes, looks it up in a table and plays the matching event,
 * positioned at this object when _spatialize is set and at the world origin otherwise.
 */
using System.Collections.Generic;
using SelvoRo.ValueTarget;
using UnityEngine;

namespace SelvoRo.Audio
{
	public class PlayAnimSpriteAudio : SpriteSheetTarget
	{
		[SerializeField]
		private AudioPlayer _audioPlayer;

		[SerializeField]
		private SpriteSheetAudioTable _table;

		[SerializeField]
		private bool _spatialize;
		
		protected override void UpdateTarget(List<Sprite> value)
		{
			if (_table.IsNotNull() && _table.TryGet(value, out var ev))
			{
				var transform = _spatialize ? this.transform : null;
				_audioPlayer.SafePlay(ev, transform);
			}
		}
	}

	
}
