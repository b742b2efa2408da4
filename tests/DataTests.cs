/*
 * Each test gets fresh scratch folders. The constructor makes a temp tree with a data and a
 * persistent folder, resets the engine host and the game, and points the host at both folders;
 * Dispose deletes the tree. xUnit builds a new instance for every test, so no test sees another's
 * files. The tests write level data with LevelData.Write and read it back through the editor-data
 * Load methods. They also check where ResourceUtils looks for files and in what order, parse the
 * shipped props table from the repository root, and check that wave and target files with a newer
 * version are refused.
 */
using System;
using System.IO;
using MTools;
using UnityEngine;
using Xunit;

// Where the data files are found (ResourceUtils), the level data J27 writes, and the shipped props
// table read by the game's own parser and unlock rules.
public class DataTests : IDisposable
{
	/// <summary>
	/// This is the root of the scratch tree. The Guid in its name keeps repeated or parallel runs
	/// from sharing files.
	/// </summary>
	string mTemp;
	string mData;
	string mPersistent;

	public DataTests()
	{
		mTemp = Path.Combine(Path.GetTempPath(), "m-data-" + Guid.NewGuid().ToString("N"));
		mData = Path.Combine(mTemp, "data");
		mPersistent = Path.Combine(mTemp, "persistent");
		Directory.CreateDirectory(mData);
		Directory.CreateDirectory(mPersistent);
		EngineHost.Reset();
		TestSetup.ResetGame();
		TestSetup.ResetGame();
		// Every lookup below resolves against these two folders unless a test points the host
		// somewhere else, as the props-table test does.
		EngineHost.SetPaths(mData, mPersistent);
	}

	public void Dispose()
	{
		// The true deletes the whole tree recursively, including every folder and file the test
		// wrote.
		Directory.Delete(mTemp, true);
	}

	[Fact]
	public void LevelDataWrittenBySaveReadsBackThroughLoad()
	{
		// This puts the level files under the data folder's Resources/Data, where the Load calls
		// below find them; the version test reads them back from the same place.
		LevelData.Write();

		GameModeEditorData mode = new GameModeEditorData();
		Assert.True(mode.Load("TimeModeDark"));
		Assert.Equal("TimeModeDark", mode.Name);
		Assert.True(mode.IsDark);
		Assert.True(mode.Gravity > 0.0f);
		Assert.Equal("WaveDark01", mode.WaveSequences[0].waveTypes[0]);

		WaveEditorData wave = new WaveEditorData();
		Assert.True(wave.Load("WaveDark01"));
		Assert.Equal(4, wave.SubWaves.Length);
		Assert.Equal("SpawnRight", wave.SubWaves[0].spawnPointDatas[2].name);
		Assert.Equal(600.0f, wave.SubWaves[0].spawnPointDatas[2].maxVelocityMagnitude);
		Assert.Equal(new string[] { "jarjar", "light_drone" }, wave.SubWaves[0].targetTypes);

		TargetEditorData target = new TargetEditorData();
		Assert.True(target.Load("light_drone"));
		Assert.Equal("light_drone", target.Name);
		Assert.Equal("Light_Drone", target.TargetPrefab);
		Assert.False(target.IsDark);
		Assert.Equal(TargetEditorData.TrajectoryType.eRandomRotation, target.trajectoryType);

		CutEditorData cut = new CutEditorData();
		Assert.True(cut.Load("CutData01"));
		Assert.Equal("CutData01", cut.Name);
		Assert.Equal(3, cut.cutComboEditorDatas[1].numKillsForCombo);
		Assert.Equal(2.0f, cut.forceGaugeEditorData.gaugeRewards[1].chargeRequired);
		Assert.Equal(0.05f, cut.saberWidth);

		TargetGroupsEditorData groups = new TargetGroupsEditorData();
		Assert.True(groups.Load());
		Assert.Equal("dark_drone", groups.FindGroup("DarkSide").targetNames[1]);
	}

	[Fact]
	public void VersionedFilesComeFromThePersistentFolderFirstThenTheShippedOne()
	{
		// Each file holds one byte that marks which copy it is, so the first byte read tells which
		// file a lookup picked. B exists both shipped (2) and persistent (3).
		Write(mData + "/Resources/Data/Waves/A.bytes", 1);
		Write(mData + "/Resources/Data/Waves/B.bytes", 2);
		Write(mPersistent + "/Data/Waves/B.bytes", 3);
		Write(mPersistent + "/System/prefs.t", 4);
		Write(mData + "/Resources/System/shipped.t", 5);

		// A exists only in the shipped Resources folder, so the versioned lookup falls back to it.
		// The next line shows that leading and trailing slashes on the folder make no difference.
		Assert.Equal((byte)1, ResourceUtils.GetFileBytes("A", "Data/Waves", "bytes", ResourceUtils.ResourcePathType.Versioned)[0]);
		Assert.Equal((byte)3, ResourceUtils.GetFileBytes("B", "/Data/Waves/", "bytes", ResourceUtils.ResourcePathType.Versioned)[0]);
		Assert.Equal((byte)3, FirstByte(ResourceUtils.GetFileStream("B.bytes", "Data/Waves/", null, ResourceUtils.ResourcePathType.Versioned)));
		// Here the folder is null and the relative path is passed already joined. The result is
		// the persistent copy's full path, since that copy exists.
		Assert.Equal(mPersistent + "/Data/Waves/B.bytes", ResourceUtils.GetFilePath("Data/Waves/B.bytes", null, ResourceUtils.ResourcePathType.Versioned));
		// A user file is read from the persistent folder with no Resources prefix, so prefs.t
		// gives 4.
		Assert.Equal((byte)4, FirstByte(ResourceUtils.GetFileStream("prefs", "/System/", "t", ResourceUtils.ResourcePathType.User)));
		string rooted = mData + "/Resources/Data/Waves/A.bytes";
		// A rooted path is used as it stands: the Data/Bundles folder argument is ignored and the
		// shipped A is read.
		Assert.Equal((byte)1, ResourceUtils.GetFileBytes(rooted, "Data/Bundles", null, ResourceUtils.ResourcePathType.Versioned)[0]);

		// User files are never taken from the shipped folder; missing files give null
		Assert.Null(ResourceUtils.GetFileStream("shipped", "System", "t", ResourceUtils.ResourcePathType.User));
		// A file that exists in neither folder gives null from the stream, bytes and path lookups
		// alike, not an exception.
		Assert.Null(ResourceUtils.GetFileStream("C", "Data/Waves", "bytes", ResourceUtils.ResourcePathType.Versioned));
		Assert.Null(ResourceUtils.GetFileBytes("C", "Data/Waves", "bytes", ResourceUtils.ResourcePathType.Versioned));
		Assert.Null(ResourceUtils.GetFilePath("Data/Waves/C.bytes", null, ResourceUtils.ResourcePathType.Versioned));

		// Write paths always point into the persistent folder, for user and versioned files alike,
		// even when no file exists there yet, as with versions.bytes and Targets.bytes.
		Assert.Equal(mPersistent + "/System/prefs.t", ResourceUtils.GetWriteFilePath("prefs.t", "/System/", ResourceUtils.ResourcePathType.User));
		Assert.Equal(mPersistent + "/Data/Versions/versions.bytes", ResourceUtils.GetWriteFilePath("versions.bytes", "Data/Versions", ResourceUtils.ResourcePathType.Versioned));
		Assert.Equal(mPersistent + "/Data/Bundles/Targets.bytes", ResourceUtils.GetWriteFilePath("Data/Bundles/Targets.bytes", null, ResourceUtils.ResourcePathType.Versioned));
		// Only the persistent side is listed: A, which is only shipped, does not appear. A folder
		// missing from the persistent side gives null rather than an empty array.
		Assert.Equal(new string[] { mPersistent + "/Data/Waves/B.bytes" }, ResourceUtils.GetActiveAssetDirectory("/Data/Waves/"));
		Assert.Null(ResourceUtils.GetActiveAssetDirectory("/Data/Bundles/"));
	}

	[Fact]
	public void ShippedPropsTableParsesAndUnlocksOnlyTheBaseContent()
	{
		// The data folder moves to the repository root so the real shipped table is read. The
		// scratch persistent folder stays, so no saved unlock state is mixed in.
		EngineHost.SetPaths(Program.FindRepoRoot(), mPersistent);

		PropDatabase.PropDatabase database = PropDatabase.PropDatabase.Instance;
		MArray rows = database.Table(PropDatabase.PropDatabase.UNLOCK_PROPS_TABLE_ID);
		// The fifteen column constants must be 0 through 14 in this order. The loop pins each one
		// to its index, so a renumbered constant fails here.
		int[] columns = { PropDatabase.PropDatabase.UCI_NAME, PropDatabase.PropDatabase.UCI_DISPLAY_NAME, PropDatabase.PropDatabase.UCI_CROWED_COUNT,
			PropDatabase.PropDatabase.UCI_LOCAL_COUNT, PropDatabase.PropDatabase.UCI_UNLOCK_TIME, PropDatabase.PropDatabase.UCI_UNLOCK_DATE,
			PropDatabase.PropDatabase.UCI_FORCE_UNLOCK, PropDatabase.PropDatabase.UCI_ITEM_TYPE, PropDatabase.PropDatabase.UCI_ALLIEGIANCE,
			PropDatabase.PropDatabase.UCI_COLOR, PropDatabase.PropDatabase.UCI_ACHIEVEMENT_ID, PropDatabase.PropDatabase.UCI_ACHIEVEMENT_NAME,
			PropDatabase.PropDatabase.UCI_ACHIEVEMENT_ACTIVE_DATE, PropDatabase.PropDatabase.UCI_ACHIEVEMENT_DESCRIPTION, PropDatabase.PropDatabase.UCI_UNLOCK_TEXT };
		for (int i = 0; i < columns.Length; i++)
		{
			Assert.Equal(i, columns[i]);
		}
		Assert.Equal(9, rows.count());
		// Row 4 is the Brisk hilt. Each row comes back as an array of MObject cells, read with the
		// valueAs accessors.
		MObject[] hilt = (MObject[])rows.objectAtIndex(4);
		Assert.Equal("Brisk_Hilt", hilt[PropDatabase.PropDatabase.UCI_NAME].valueAsString());
		Assert.Equal("light", hilt[PropDatabase.PropDatabase.UCI_ALLIEGIANCE].valueAsString());
		Assert.Equal(1, hilt[PropDatabase.PropDatabase.UCI_FORCE_UNLOCK].valueAsInt());
		Assert.Equal(1.0f, hilt[PropDatabase.PropDatabase.UCI_UNLOCK_TIME].valueAsFloat());
		Assert.Equal("", hilt[PropDatabase.PropDatabase.UCI_UNLOCK_TEXT].valueAsString());

		// every shipped target's prefab has a row, and only the base content is unlocked
		TargetUnlockManager.Instance.ReloadUnlockProperties();
		// There are five shipped target files. Each one's prefab must already be unlocked once the
		// unlock properties are reloaded.
		string[] targets = Directory.GetFiles(Program.FindRepoRoot() + "/Resources/Data/Targets");
		Assert.Equal(5, targets.Length);
		for (int i = 0; i < targets.Length; i++)
		{
			TargetEditorData target = new TargetEditorData();
			Assert.True(target.Load(Path.GetFileNameWithoutExtension(targets[i])));
			Assert.False(TargetUnlockManager.Instance.IsTargetLocked(target.TargetPrefab));
		}
		TargetUnlockManager.TargetUnlockData[] all = TargetUnlockManager.Instance.GetTargetUnlockArray();
		for (int i = 0; i < all.Length; i++)
		{
			// Only the Green and Purple hilts are earned later and stay locked; every other row
			// must report unlocked.
			bool later = all[i].prefabName == "Green_Hilt" || all[i].prefabName == "Purple_Hilt";
			Assert.Equal(!later, all[i].IsUnlocked());
		}
	}

	[Fact]
	public void WaveAndTargetFilesFromANewerEditorAreRefused()
	{
		// The shipped files are written first. Persistent copies are then made with their first
		// four bytes overwritten by the bytes of CURRENT_VERSION + 1. Versioned lookups take the
		// persistent copy first, so both Load calls read the newer version and must return false.
		LevelData.Write();
		byte[] newer = BitConverter.GetBytes(BriskGameEditorVersioning.CURRENT_VERSION + 1);
		string[] files = { "Waves/WaveDark01", "Targets/light_drone" };
		for (int i = 0; i < files.Length; i++)
		{
			byte[] bytes = File.ReadAllBytes(mData + "/Resources/Data/" + files[i] + ".bytes");
			Array.Copy(newer, bytes, 4);
			// For WaveDark01, this creates the persistent Data/Waves folder. The file itself is
			// written on the next line with the .bytes extension added.
			Directory.CreateDirectory(Path.GetDirectoryName(mPersistent + "/Data/" + files[i]));
			File.WriteAllBytes(mPersistent + "/Data/" + files[i] + ".bytes", bytes);
		}

		Assert.False(new WaveEditorData().Load("WaveDark01"));
		Assert.False(new TargetEditorData().Load("light_drone"));
	}

	/// <summary>
	/// The reader is closed after its one byte so no file stays open when Dispose deletes the tree.
	/// </summary>
	static byte FirstByte(MBinaryReader reader)
	{
		byte value = reader.ReadByte();
		reader.Close();
		return value;
	}

	/// <summary>
	/// This creates any missing folders first; the file written holds just the one given byte.
	/// </summary>
	static void Write(string path, byte value)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, new byte[] { value });
	}
}
