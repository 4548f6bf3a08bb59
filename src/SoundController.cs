/*
 * Plays all game audio. Music plays on a named source and follows Account.OnMusicChanged. Coin
 * pickups play on their own source with a pitch that rises. The jet loops and fades out when
 * stopped. Other clips play as one-shots through this object's AudioSource or at world positions.
 * Every sound effect is gated on Account.IsSfxEnabled.
 */
using UnityEngine;
using System.Collections;

public class SoundController : MonoBehaviour
{
	private const float DEFAULT_PITCH = 1.0f;
	private const float DEFAULT_VOLUME = 1.0f;
	private const float PITCH_DELAY = 2.0f;
	
	private AudioSource musicSource;
	private AudioSource coinsSource;
	private AudioSource jetSource;
	private AudioSource cachedAudio;
	
	private float coinsPitch = DEFAULT_PITCH;
	private float coinsPitchTimer;
	
	[SerializeField] private AudioClip mainTheme;
	[SerializeField] private AudioClip buttonClick;
	[SerializeField] private AudioClip pickCoin;
	[SerializeField] private AudioClip pickBonus;
	[SerializeField] private AudioClip jump;
	[SerializeField] private AudioClip jet;
	[SerializeField] private AudioClip[] metalHit;
	[SerializeField] private AudioClip[] woodHit;
	
	public AudioClip x4DamageHits;
	public AudioClip[] hitsHumans;
	public AudioClip[] hitsCars;
	
	public AudioClip[] deathsMale;
	public AudioClip[] deathsFemale;
	public AudioClip[] deathsCars;
	
	public AudioClip shot;
	public AudioClip vomit;
	
	public AudioClip barrelHit;
	
	#region Init&dispose
	/// <summary>
	/// The music, coins and jet sources are found by GameObject name, so those objects must exist
	/// before Awake.
	/// </summary>
	void Awake()
	{
		cachedAudio = audio;
		
		Account.OnMusicChanged += PlayMusic;
		
		musicSource = GameObject.Find("MusicAudioSource").GetComponent<AudioSource>();
		coinsSource = GameObject.Find("CoinsAudioSource").GetComponent<AudioSource>();
		jetSource = GameObject.Find("JetAudioSource").GetComponent<AudioSource>();
		
		PlayMusic();
	}
	/// <summary>
	/// Unsubscribing keeps the static Account event from calling a destroyed controller.
	/// </summary>
	void OnDestroy()
	{
		Account.OnMusicChanged -= PlayMusic;
	}
	#endregion
	
	#region Music methods
	/// <summary>
	/// Coin pitch climbs 0.142 per pickup while pickups come within PITCH_DELAY of each other.
	/// Three quick coins give 1.142, 1.284 and 1.426. Two seconds without a coin reset it to 1.0.
	/// </summary>
	void Update()
	{
		if (coinsPitchTimer > 0)
		{
			coinsPitchTimer -= Time.deltaTime;
		} else coinsPitch = DEFAULT_PITCH;
	}
	
	private void PlayMusic ()
	{
		if (Account.IsMusicEnabled)
		{
			musicSource.clip = mainTheme;
			musicSource.loop = true;
			musicSource.Play();
		} else
		{
			musicSource.Stop();
		}
	}
	
	private void PlaySound (AudioClip sound)
	{
		this.PlaySound(cachedAudio, sound);
	}
	
	private void PlaySound (AudioSource audioSource, AudioClip sound)
	{
		if (Account.IsSfxEnabled)
		{
			audioSource.PlayOneShot(sound);
		}
	}
	#endregion
	
	#region Mono for objects
	public void PlayPickCoin()
	{
		coinsPitch += 0.142f;
		coinsSource.pitch = coinsPitch;
		PlaySound (coinsSource, pickCoin);
		coinsPitchTimer = PITCH_DELAY;
	}
	public void PlayPickBonus()
	{
		PlaySound (pickBonus);
	}
	public void PlayJump()
	{
		PlaySound (jump);
	}
	public void PlayButtonClick()
	{
		PlaySound (buttonClick);
	}
	
	public void PlayJet()
	{
		// The jet restarts only if it is silent or mid-fade. StopAllCoroutines cancels a running
		// TweenVolume so the fade cannot stop the restarted loop.
		if (Account.IsSfxEnabled && (!jetSource.isPlaying || jetSource.volume < DEFAULT_VOLUME))
		{
			StopAllCoroutines();
			jetSource.volume = DEFAULT_VOLUME;
			jetSource.clip = jet;
			jetSource.loop = true;
			jetSource.Play();
		}
	}
	
	public void StopJet ()
	{
		StartCoroutine(TweenVolume(jetSource));
	}
	
	/// <summary>
	/// Lowers volume by 0.1 every 0.1 s, roughly one second from full volume, then stops the
	/// source.
	/// </summary>
	private IEnumerator TweenVolume (AudioSource audioSource)
	{
		while (audioSource.volume > 0.1f)
		{
			audioSource.volume -= 0.1f;
			yield return new WaitForSeconds(0.1f);
		}
		if (audioSource.volume <= 0.1f)
		{
			audioSource.Stop();
		}
	}
	
	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so any index is valid. An empty clip
	/// array would throw.
	/// </summary>
	public void PlayMetalHit(Vector3 position)
	{
		if (Account.IsSfxEnabled)
		AudioSource.PlayClipAtPoint (metalHit[Random.Range(0, metalHit.Length)], position);
	}
	public void PlayWoodHit(Vector3 position)
	{
		if (Account.IsSfxEnabled)
		AudioSource.PlayClipAtPoint (woodHit[Random.Range(0, woodHit.Length)], position);
	}
	#endregion
}
