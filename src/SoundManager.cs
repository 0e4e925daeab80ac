/*
 * Plays looping music and one-shot effects by index into its clip arrays. Awake makes this the
 * static Instance. Init must run before PlayBGM or PlaySFX, because it creates the two
 * AudioSources they use. PlayBGM reapplies the EnableBGM mute on every clip change.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance;

	public AudioClip[] bgmClips;

	public AudioClip[] sfxClips;

	public AudioSource bgmSource;

	public AudioSource sfxSource;

	public bool EnableSFX = true;

	private bool enableBGM = true;

	public bool EnableBGM
	{
		get
		{
			return enableBGM;
		}
		set
		{
			enableBGM = value;
			if ((bool)bgmSource)
			{
				bgmSource.mute = !value;
			}
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	public void Init()
	{
		bgmSource = gameObject.AddComponent<AudioSource>();
		bgmSource.loop = true;
		sfxSource = gameObject.AddComponent<AudioSource>();
	}

	public void PlayBGM(int n)
	{
		bgmSource.clip = bgmClips[n];
		bgmSource.mute = !enableBGM;
		bgmSource.Play();
	}

	public void PlaySFX(int n)
	{
		if (EnableSFX)
		{
			sfxSource.PlayOneShot(sfxClips[n]);
		}
	}
}
