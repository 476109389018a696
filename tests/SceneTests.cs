/*
 * Loads each scene in turn from a fresh state and runs it for one second, expecting a scene line
 * for it and no line starting with error.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SceneTests
{
	[Fact]
	public void EverySceneStartsAndRunsASecondWithoutAnError()
	{
		foreach (string scene in new string[] { "Splash", "SelectLevel", "MainGame", "BonousLevel", "Warning", "Transaction", "BTransaction", "Tutorial", "FBLeaderBoard", "Equipment" })
		{
			Play.Fresh(scene);
			List<string> lines = Play.Run("wait 1");
			Assert.DoesNotContain(lines, l => l.StartsWith("error"));
			Assert.Contains("scene " + scene, lines);
		}
	}
}
