using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Music source detail.
/// </summary>
[System.Serializable]
public class MusicSourceDetail
{
	public eMusicType MusicType;
	public AudioSource MusicSource;
}

/// <summary>
/// Screen music config.
/// </summary>
[System.Serializable]
public class ScreenMusicConfig
{
	public eMusicType MusicType;
	public BaseScreen ScreenType;
}

/// <summary>
/// Music controller.
/// </summary>
[RequireComponent(typeof(DontDestroyObject))]
public class MusicController : MonoBehaviour 
{
	/// <summary>
	/// Ceiling for music volume and the default saved when no setting exists.
	/// </summary>
	public const float MAX_MUSIC_VOL = 0.5f;

	public List<MusicSourceDetail> MusicSourceList = new List<MusicSourceDetail>();

	private AudioSource m_currentPlayingMusic;
	private AudioSource m_previousPlayingMusic;
	private static MusicController m_instance;
	private float m_musicVol = MAX_MUSIC_VOL;

	void Awake() 
	{
		// The first instance is kept; later duplicates destroy their GameObject.
		if(m_instance == null) 
		{
			m_instance = this;
		} 
		else 
		{
			DestroyImmediate(this.gameObject);
		}

		//Read music volume from setting. If can't find, save the initial value to setting.
		m_musicVol = PlayerPrefs.GetFloat("MusicVol", MAX_MUSIC_VOL);
		// The default is written once so the key exists from then on.
		if (PlayerPrefs.HasKey ("MusicVol") == false) 
		{
			PlayerPrefs.SetFloat("MusicVol", m_musicVol);
		}
	}

	void Start () 
	{
	}

	void Update () 
	{
	}

	#region public property and func
	public static MusicController Instance 
	{
		get { return m_instance; }
	}

	/// <summary>
	/// Music volume
	/// </summary>
	public float MusicVol 
	{
		get { return m_musicVol; }
		set 
		{
			m_musicVol = value;
			// Zero fades the music out; any other value restarts the main background music, which
			// returns early if it is already current, so the playing track takes the new volume here.
			if(m_musicVol == 0) 
			{
				Stop();
			} 
			else 
			{
				if(m_currentPlayingMusic != null)
					m_currentPlayingMusic.volume = m_musicVol;

				Play(eMusicType.MainBG);
			}

			PlayerPrefs.SetFloat("MusicVol", m_musicVol);
		}
	}

	/// <summary>
	/// Stop this instance.
	/// </summary>
	public void Stop() 
	{
		StartCoroutine("FadeOutMusic");
	}

	/// <summary>
	/// Play the specified music.
	/// </summary>
	/// <param name="musicType">Music type.</param>
	public void Play(eMusicType musicType) 
	{
		MusicSourceDetail item = MusicSourceList.Find(x => x.MusicType == musicType);
		if(item != null) 
		{
			if(m_currentPlayingMusic != null) 
			{
				// Asking for the track already playing does nothing, so it never restarts.
				if(m_currentPlayingMusic == item.MusicSource)
					return;

				m_previousPlayingMusic = m_currentPlayingMusic;
			}

			m_currentPlayingMusic = item.MusicSource;

			// The new track starts silent and TransitMusic raises it to MusicVol.
			m_currentPlayingMusic.volume = 0.0f;
			m_currentPlayingMusic.Play();

			StartCoroutine("TransitMusic");
		} 
		else 
		{
            Debug.Log(musicType.ToString() + " music source not available in the list");
		}
	}
	#endregion

	#region private func
	/// <summary>
	/// Transit the music.
	/// </summary>
	IEnumerator TransitMusic() 
	{
		if(m_previousPlayingMusic != null) 
		{
			// Cross-fade: each frame both volumes change by deltaTime, about 1 per second, so at
			// MusicVol 0.5 the new track is at full volume in about 0.5 s.
			while(m_currentPlayingMusic.volume < MusicVol) 
			{
				m_previousPlayingMusic.volume -= Time.deltaTime;
				if(m_previousPlayingMusic.volume <= 0.0f) 
				{
					m_previousPlayingMusic.volume = 0.0f;
					m_previousPlayingMusic.Pause();
				}

				m_currentPlayingMusic.volume += Time.deltaTime;
				if(m_currentPlayingMusic.volume >= MusicVol)
					m_currentPlayingMusic.volume = MusicVol;

				yield return new WaitForEndOfFrame();
			}
		} 
		else 
		{
			while(m_currentPlayingMusic.volume < MusicVol) 
			{
				m_currentPlayingMusic.volume += Time.deltaTime;
				if(m_currentPlayingMusic.volume >= MusicVol)
					m_currentPlayingMusic.volume = MusicVol;

				yield return new WaitForEndOfFrame();
			}
		}
	}

	/// <summary>
	/// fade out music 
	/// </summary>
	IEnumerator FadeOutMusic() 
	{
		// Called after MusicVol is set to 0, so this runs until the volume hits 0 and the source
		// is stopped. With no track playing (none started yet, or an earlier fade cleared it) there
		// is nothing to fade.
		while(m_currentPlayingMusic != null && m_currentPlayingMusic.volume > MusicVol) 
		{
			m_currentPlayingMusic.volume -= Time.deltaTime;
			if(m_currentPlayingMusic.volume <= 0.0f) 
			{
				m_currentPlayingMusic.volume = 0.0f;
				m_currentPlayingMusic.Stop();
			}

			yield return new WaitForEndOfFrame();
		}

		// Cleared so the next Play has no previous track to fade.
		m_currentPlayingMusic = null;
	}
	#endregion
}
