// Account's rules: the upgrade tables, the save's round trip through a restart and its refusal of any other type.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so GameTest's constructor resets Account's figures
/// and starts a fresh level before every test. The restart tests then depend on the save file
/// alone, since the child host shares no memory with this process.
/// </summary>
public class AccountTests : GameTest
{
	// Writes the progress as Account's own, with one more entry holding a List<string>.
	class Extra : ISerializationSurrogate
	{
		/// <summary>
		/// Copies every public field of AccountStorableData under its own name, so a plain
		/// BinaryFormatter can still read the file back as that type.
		/// </summary>
		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
			foreach (FieldInfo f in typeof(AccountStorableData).GetFields())
				info.AddValue(f.Name, f.GetValue(obj));
			info.AddValue("extra", new List<string> { "x" });
		}

		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			return obj;
		}
	}

	// The built host started on the folder, given the commands, until they run out.
	static string Restart(string folder, string commands)
	{
		// Runs as a separate process, so only what Account.Save wrote can carry over. Closing
		// standard input ends the commands, and the output is read to the end before waiting, so a
		// full pipe cannot stall the host.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Host).Assembly.Location + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["PERSISTENT_DATA_PATH"] = folder;
		using (Process host = Process.Start(start))
		{
			host.StandardInput.Write(commands);
			host.StandardInput.Close();
			string output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void UpgradeTablesGiveEachStepItsValue()
	{
		// Rows are JetTime, QuadDamageTime, VomitShots, HPUpgrade and DamageUpgrade, one column
		// per step. Each stat sits one step further on than the one before it, so at s = 0 they
		// read 10, 50, 14, 0.4 and 0.5.
		float[,] tables = { { 10, 15, 20, 25, 30 }, { 30, 50, 75, 100, 120 }, { 10, 12, 14, 16, 20 }, { 0, 0.15f, 0.3f, 0.4f, 0.5f }, { 0, 0.15f, 0.3f, 0.4f, 0.5f } };
		for (int s = 0; s <= Account.MAX_UPGRADE_STEP; s++)
		{
			Account.JetTimeUpgradeStep = s;
			Account.QuadDamageTimeUpgradeStep = (s + 1) % 5;
			Account.VomitShotsUpgradeStep = (s + 2) % 5;
			Account.HPUpgradeStep = (s + 3) % 5;
			Account.DamageUpgradeStep = (s + 4) % 5;
			Assert.Equal(new[] { tables[0, s], tables[1, (s + 1) % 5], tables[2, (s + 2) % 5], tables[3, (s + 3) % 5], tables[4, (s + 4) % 5] },
				new[] { Account.JetTime, Account.QuadDamageTime, Account.VomitShots, Account.HPUpgrade, Account.DamageUpgrade });
		}
		Account.JetTimeUpgradeStep = Account.QuadDamageTimeUpgradeStep = Account.VomitShotsUpgradeStep = Account.MAX_UPGRADE_STEP + 1;
		Account.HPUpgradeStep = Account.DamageUpgradeStep = Account.MAX_UPGRADE_STEP + 1;
		Assert.Equal(new[] { 30, 120, 20, 0.5f, 0.5f }, new[] { Account.JetTime, Account.QuadDamageTime, Account.VomitShots, Account.HPUpgrade, Account.DamageUpgrade });
	}

	[Fact]
	public void SavedUnitsAndUpgradesComeBackAfterARestart()
	{
		Account.UnlockedUnits.Add(3);
		Account.PlayerIndex = 3;
		Account.HPUpgradeStep = 2;
		Account.Save();
		// This is the temporary folder GameTest's module initializer chose, so the child reads the
		// save just written.
		string output = Restart(Application.persistentDataPath, "show\n");
		Assert.Contains("player: Unit3 at", output);
		// Step 2's HPUpgrade of 0.3 is expected to show as 130 health.
		Assert.Contains("health 130/130", output);
	}

	[Fact]
	public void ASaveHoldingAnyOtherTypeGivesFreshProgress()
	{
		string folder = Directory.CreateTempSubdirectory("goat-foreign").FullName;
		SurrogateSelector selector = new SurrogateSelector();
		selector.AddSurrogate(typeof(AccountStorableData), new StreamingContext(StreamingContextStates.All), new Extra());
		using (FileStream file = File.Create(folder + "/savegoat.ass"))
			new BinaryFormatter { SurrogateSelector = selector }.Serialize(file, new AccountStorableData { coins = 777, playerIndex = 3 });
		using (FileStream file = File.OpenRead(folder + "/savegoat.ass"))
			Assert.Equal(777, ((AccountStorableData)new BinaryFormatter().Deserialize(file)).coins);
		string output = Restart(folder, "show\n");
		Assert.Contains("player: Goat at", output);
		Assert.Contains("coins: 0", output);
		Assert.DoesNotContain("Exception", output);
	}
}
