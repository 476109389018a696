using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
	[Fact]
	public void EverySavedFieldComesBackFromTheFile()
	{
		string dir = Directory.CreateTempSubdirectory("save").FullName;
		Host.Reset(Path.Combine(dir, "Data"), 1);
		csUserData data = new csUserData();
		data.Name = "driver-7";
		data.Password = "pass.word";
		data.Score = 1234.5f;
		data.Health = 0.75f;
		data.BlackMarks = 4;
		data.Licence = 13;
		data.BusType = 2;
		data.LevelMark = 1;
		data.Reserve1 = 9;
		data.RemainScore = 88f;
		data.RemainBlackMarks = 3;
		data.CurrentScore = 123.45f;
		data.LastUpdateScore = 99.5f;
		data.LastUpdateLicence = 11;
		data.LastMaxLicence = 12;
		data.LastExperience = 19;
		data.PassedLevel = 17;

		new csSaveLoad().CreateXML(data);
		Assert.True(File.Exists(Path.Combine(dir, "LevelsAsset.unity3d")));
		csUserData back = new csSaveLoad().LoadXML();

		foreach (System.Reflection.FieldInfo f in typeof(csUserData).GetFields())
		{
			if (f.Name != "fValiable")
			{
				Assert.Equal(f.GetValue(data), f.GetValue(back));
			}
		}
	}
}
