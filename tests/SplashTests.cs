/*
 * Tests of the Splash scene, driven by the Play and Host helpers. One test starts fresh and steps
 * through timed waits, checking the save file, the order of the badge sprites, the particle, the
 * back light angle and the load of SelectLevel. The other checks that a save written beforehand is
 * kept.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SplashTests
{
	/// <summary>
	/// Keeps only the lines that report a change of spriteMain, so the badge order can be compared
	/// apart from any other output.
	/// </summary>
	static List<string> Sprites(List<string> lines)
	{
		return lines.FindAll(l => l.StartsWith("sprite spriteMain = "));
	}

	[Fact]
	public void SplashWritesANewSaveShowsTheBadgesInOrderAndLoadsSelectLevelAtFiveSeconds()
	{
		Play.Fresh("Splash");
		GameFacebook.Avaliable = true;
		List<string> lines = Play.Run("wait 1");
		Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(Application.dataPath), "LevelsAsset.unity3d")));
		Assert.Equal(1000f, Play.Saved().Score);
		Assert.False(GameFacebook.Avaliable);
		Assert.Equal(new List<string> { "sprite spriteMain = learner", "sprite spriteMain = champion3" }, Sprites(lines));
		Assert.True(Play.Get<TweenPosition>("spriteMain").enabled);
		Assert.False(Play.Named("FirstLoading").transform.FindChild("Particle").gameObject.activeSelf);
		// One second in, the back light is expected at 25 degrees, and 50 after two seconds.
		Assert.Equal(25f, Play.Named("spriteBackLight").transform.localEulerAngles.z, 3);

		lines = Play.Run("wait 1");
		Assert.Equal(new List<string> { "sprite spriteMain = champion2" }, Sprites(lines));
		Assert.True(Play.Named("FirstLoading").transform.FindChild("Particle").gameObject.activeSelf);
		Assert.Equal(50f, Play.Named("spriteBackLight").transform.localEulerAngles.z, 3);

		// With 2 seconds already waited, 2.98 leaves the clock just under five, so SelectLevel
		// must not load yet; the 0.04 wait that follows crosses five.
		lines = Play.Run("wait 2.98");
		Assert.Equal(new List<string> { "sprite spriteMain = champion1", "sprite spriteMain = expert" }, Sprites(lines));
		Assert.DoesNotContain("level SelectLevel", lines);
		lines = Play.Run("wait 0.04");
		Assert.Equal(new List<string> { "level SelectLevel", "scene SelectLevel" }, lines.FindAll(l => l.EndsWith(" SelectLevel")));
	}

	[Fact]
	public void SplashWritesAnEarlierSaveBackAsItIs()
	{
		// Starting with no scene lets the save data be written before Splash is loaded.
		Play.Fresh(null);
		Play.Save(d =>
		{
			d.Score = 2345f;
			d.Licence = 13;
			d.PassedLevel = 7;
		});
		Host.Load("Splash");
		Host.Step();
		csUserData saved = Play.Saved();
		Assert.Equal(2345f, saved.Score);
		Assert.Equal(13, saved.Licence);
		Assert.Equal(7, saved.PassedLevel);
	}
}
