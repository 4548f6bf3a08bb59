// J23 save and load: restarts run the built host as a process on the same folder.
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	static string Play(string folder, params string[] commands)
	{
		// Each run of the built host gets the folder through PERSISTENT_DATA_PATH, so runs given
		// the same folder share the save.
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		start.ArgumentList.Add(typeof(Host).Assembly.Location);
		start.Environment["PERSISTENT_DATA_PATH"] = folder;
		using (Process host = Process.Start(start))
		{
			// Closing stdin after the last command ends the host's input. Reading all output
			// before WaitForExit keeps a full pipe from stalling both processes.
			host.StandardInput.Write(string.Join("\n", commands) + "\n");
			host.StandardInput.Close();
			string output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			Assert.DoesNotContain("Exception", output);
			return output;
		}
	}

	[Fact]
	public void J23_ProgressAndSettingsComeBackAfterARestart()
	{
		string folder = Directory.CreateTempSubdirectory("goat-save").FullName;
		// The first show reports Medium before OnQualityRight. The second run must come back with
		// Best quality and music off.
		Assert.Contains("label qualityLabel: Medium quality", Play(folder, "show", "send SettingsScreen OnQualityRight", "send SettingsScreen OnMusicButton",
			"send SettingsScreen OnCloseButton", "send PauseScreen OnVkButton"));
		string again = Play(folder, "show", "send PauseScreen OnSettingsButton", "show");
		Assert.Contains("panel SettingsScreen: alpha 1, inactive", again);
		Assert.Contains("coins: 1000", again);
		Assert.DoesNotContain("label shareLabel", again);
		Assert.Contains("label qualityLabel: Best quality", again);
		Assert.Contains("label musicLabel: Music: off", again);
	}

	// A save holding a foreign type: AccountTests.
	[Fact]
	public void J23_AnUnreadableSaveGivesFreshProgressAndKeepsTheSettings()
	{
		string folder = Directory.CreateTempSubdirectory("goat-save").FullName;
		Play(folder, "send SettingsScreen OnCloseButton", "send PauseScreen OnVkButton");
		// Replaces the save made by the first run with bytes the loader cannot read.
		File.WriteAllBytes(Path.Combine(folder, "savegoat.ass"), new byte[] { 0, 1, 2, 3, 255 });
		string output = Play(folder, "show");
		Assert.Contains("coins: 0", output);
		Assert.Contains("player: Goat", output);
		// The share label stays absent as after the first run, so that state survived the bad
		// save.
		Assert.DoesNotContain("label shareLabel", output);
	}

	[Fact]
	public void J23_AutosaveWritesTheProgressEvery30sOfPlay()
	{
		string save = Path.Combine(Application.persistentDataPath, "savegoat.ass");
		Account.Coins = 1234;
		Host.Start();
		// Deleting the save after Host.Start means only the autosave can create it.
		File.Delete(save);
		Run("wait 31");
		Resume();
		// The 31 s before Resume do not count. At 29.5 s of play there is still no file, and one
		// more second writes it.
		Run("wait 29.5");
		Assert.False(File.Exists(save));
		Run("wait 1");
		using (FileStream file = File.OpenRead(save))
			Assert.Equal(Account.Coins, ((AccountStorableData)new BinaryFormatter().Deserialize(file)).coins);
		Assert.True(Account.Coins >= 1234);
		Assert.DoesNotContain("Exception", log.ToString());
	}
}
