/*
 * Tracks a hostility level from 0 to 100. Kill and punch calls raise it by amounts that shrink as
 * it grows. Update lets it fade once nothing has raised it for a while and SightCount is zero.
 * Every change is clamped and broadcast through OnHateValueChanged.
 */
using System;
using UnityEngine;

/// <summary>
/// shows hate progress for mobs on mission.
/// </summary>
public class HateController : MonoBehaviour
{
	public event Action<float> OnHateValueChanged;

	/// <summary>
	/// lastHateRiseTime counts the seconds since the last rise. Decay starts after 10 seconds and
	/// then removes 2 points per second.
	/// </summary>
	private float lastHateRiseTime, hateDecreaseDelay = 10f, hateDecreaseRate = 2f;
	private int sightCount;
	private float hate;

	public int SightCount
	{
		get { return sightCount; }
		set
		{
			sightCount = value;
			if (sightCount > 0)
			{
				lastHateRiseTime = 0;
			}
		}
	}

	public float Hate
	{
		get { return hate; }
		set
		{
			if (value > hate)
			{
				lastHateRiseTime = 0;
			}
			hate = value;

			hate = Mathf.Clamp(hate, 0f, 100f);
			if (OnHateValueChanged != null)
			{
				OnHateValueChanged(hate);
			}
		}
	}

	public bool HasHate()
	{
		return Hate > 0;
	}
	public float GetHateNormalized()
	{
		return Hate / 100;
	}

	public void Update()
	{
		if (SightCount == 0 && Hate > 0)
		{
			lastHateRiseTime += Time.deltaTime;
			if (lastHateRiseTime > hateDecreaseDelay)
			{
				Hate -= hateDecreaseRate * Time.deltaTime;
			}
		}
	}

	public void PunchCivilian()
	{
		if (Hate < 5)
			Hate += 2;
	}

	public void KillCivilian()
	{
		// The step shrinks as hate grows, so at 28 a kill gives 33 and at 40 it gives 42.
		if (Hate < 30)
			Hate += 5;
		else if (Hate < 50)
			Hate += 2;
		else
			Hate += 1f;
	}


	public void PunchSoldier()
	{
		PunchCivilian();
	}

	public void KillSoldier()
	{
		if (Hate < 50)
			Hate += 7;
		else if (Hate < 85)
			Hate += 5;
		else
			Hate += 2;
	}

	public void KillCar()
	{
		if (Hate < 50)
			Hate += 5;
		else if (Hate < 85)
			Hate += 3;
		else
			Hate += 2;
	}

}
