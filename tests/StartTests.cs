// J1 start, J2 pause and resume, J3 daily login reward.
using System;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void J1_StartSpawnsThePlayerPausedWithTheHudReady()
	{
		GameObject player = Player;
		Assert.Equal("Goat", player.name);
		SpawnPlayer spawn = GameObject.FindGameObjectWithTag("GameController").GetComponent<SpawnPlayer>();
		Assert.Contains(spawn.spawnPoints, p => p.position == player.transform.position);
		Assert.Equal(player.transform, Find("Main Camera").GetComponent<CameraMovement>().GetType()
			.GetField("player", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Find("Main Camera").GetComponent<CameraMovement>()));
		Assert.Equal("0", Get<UILabel>("Coins").text);
		Assert.True(Find("PauseScreen").activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0f, Get<UITexture>("LoadingScreen").alpha);
		Assert.Contains("Ads: banner load", log.ToString());
		Assert.Contains("Ads: interstitial load", log.ToString());
	}
}
