using FMODUnity;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PlayTests
	{
		[Fact]
		public void PlayAtAPointStartsTheEventThroughAPooledEmitter()
		{
			using var scene = new Scene();
			var jump = Scene.Event("sfx/jump");

			scene.Player.Play(jump, new Vector3(2, 3, 0));
			Scene.Frames();

			var sound = Assert.Single(StandInBank.Played);
			Assert.Equal("sfx/jump", sound.Path);
			Assert.Equal(new Vector3(2, 3, -10), sound.Position);
		}
	}
}
