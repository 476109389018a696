/*
 * Checks three things: csSaveLoad's file round trip, the packed digit fields of
 * SaveStructure.GameItems, and what loading gives for a missing or altered file. The assembly
 * attribute turns off parallel runs for every test class, since the tests share static game state,
 * the save file and the current culture. The save file is LevelsAsset.unity3d, which sits in the
 * parent of the data directory.
 */
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
	[Fact]
	public void EverySavedFieldComesBackFromTheFile()
	{
		string dir = Directory.CreateTempSubdirectory("save").FullName;
		// The data path ends in Data, so the save file lands in dir itself.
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

		// Also on a machine that writes decimals with a comma.
		CultureInfo machine = CultureInfo.CurrentCulture;
		try
		{
			// de-DE writes decimals with a comma. Each culture writes and reads its own copy, and
			// every field except fValiable must come back equal.
			foreach (string culture in new[] { "en-US", "de-DE" })
			{
				CultureInfo.CurrentCulture = new CultureInfo(culture);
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
		finally
		{
			// Restoring the culture in finally keeps a failed assert from leaving later tests
			// running under de-DE.
			CultureInfo.CurrentCulture = machine;
		}
	}

	/// <summary>
	/// Decodes a stored field back to its digit string; the other constructor argument is left
	/// empty.
	/// </summary>
	static string Packed(string encoded)
	{
		return new csEncodedData(string.Empty, encoded).GetOriginData();
	}

	static string Encoded(string origin)
	{
		return new csEncodedData(origin, string.Empty).GetEncodedData();
	}

	[Fact]
	public void PackedFieldsKeepTheirBase20AndBase10Digits()
	{
		Play.Fresh(null);
		csUserData data = new csUserData();
		data.LevelMark = 1;
		data.BusType = 2;
		data.Licence = 3;
		data.BlackMarks = 4;
		data.RemainBlackMarks = 1;
		data.LastUpdateLicence = 2;
		data.LastMaxLicence = 3;
		data.LastExperience = 4;
		data.PassedLevel = 7;
		SaveStructure.GameItems items = new SaveStructure.GameItems(data);
		// Four base-20 digits give 1·8000 + 2·400 + 3·20 + 4 = 8864 for LevelMark, BusType,
		// Licence and BlackMarks. Data7 packs the next four fields the same way, and Data8 is
		// PassedLevel·10 + Reserve1 = 70.
		Assert.Equal("8864", Packed(items.Data3));
		Assert.Equal("8864", Packed(items.Data7));
		Assert.Equal("70", Packed(items.Data8));

		// Going the other way, 159999 = 19·8000 + 19·400 + 19·20 + 19, 7621 = 0·8000 + 19·400 +
		// 1·20 + 1, and 209 = 20·10 + 9.
		items.Data3 = Encoded("159999");
		items.Data7 = Encoded("7621");
		items.Data8 = Encoded("209");
		csUserData back = items.GetUserData();
		Assert.Equal(new int[] { 19, 19, 19, 19 }, new int[] { back.LevelMark, back.BusType, back.Licence, back.BlackMarks });
		Assert.Equal(new int[] { 0, 19, 1, 1 }, new int[] { back.RemainBlackMarks, back.LastUpdateLicence, back.LastMaxLicence, back.LastExperience });
		Assert.Equal(20, back.PassedLevel);
		Assert.Equal(9, back.Reserve1);
	}

	[Fact]
	public void AMissingFileGivesANewPlayerAndUndecodableTextLoadsAsZero()
	{
		Play.Fresh(null);
		csUserData fresh = new csUserData();
		csUserData loaded = Play.Saved();
		foreach (System.Reflection.FieldInfo f in typeof(csUserData).GetFields())
		{
			Assert.Equal(f.GetValue(fresh), f.GetValue(loaded));
		}

		Play.Save(d =>
		{
			d.Score = 1234.5f;
			d.Licence = 13;
			d.PassedLevel = 7;
		});
		string file = Path.Combine(Path.GetDirectoryName(Application.dataPath), "LevelsAsset.unity3d");
		// Data1 is set to 999000 and Data3 to the encoding of a string with a letter in it. Score
		// and licence then load as 0, while PassedLevel, held in Data8, keeps 7.
		string text = Regex.Replace(File.ReadAllText(file), "<Data1>[0-9]*<", "<Data1>999000<");
		File.WriteAllText(file, Regex.Replace(text, "<Data3>[0-9]*<", "<Data3>" + Encoded("8x64") + "<"));
		loaded = Play.Saved();
		Assert.Equal(0f, loaded.Score);
		Assert.Equal(0, loaded.Licence);
		Assert.Equal(7, loaded.PassedLevel);
	}
}
