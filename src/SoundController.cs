using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Audio clip detail.
/// </summary>
[System.Serializable]
public class AudioClipDetail
{
	public eSoundType SoundType;
	public AudioClip SoundClip;
}

/// <summary>
/// Sound controller.
/// </summary>
[RequireComponent(typeof(DontDestroyObject))]
public class SoundController : MonoBehaviour 
{
	/// <summary>
	/// Ceiling for effect volume and the default saved when no setting exists.
	/// </summary>
	public const float MAX_SOUND_VOL = 1.0f;

	public List<AudioClipDetail> AudioClipList = new List<AudioClipDetail>();

	private List<AudioSource> AudioSourceActivePool = new List<AudioSource>();
	private List<AudioSource> AudioSourceDeadPool = new List<AudioSource>();

	private static SoundController m_instance;
	private float m_soundVol = MAX_SOUND_VOL;

	void Awake() 
	{
		if(m_instance == null) 
		{
			m_instance = this;
		} 
		else 
		{
			DestroyImmediate(this.gameObject);
		}

		//Read sound volume from setting. If can't find, save the initial value to setting.
		m_soundVol = PlayerPrefs.GetFloat("SoundVol", MAX_SOUND_VOL);
		if (PlayerPrefs.HasKey ("SoundVol") == false) 
		{
			PlayerPrefs.SetFloat("SoundVol", m_soundVol);
		}
	}

	void Start () 
	{
	}

	void Update () 
	{
		// The index advances only when nothing is removed, and count is refreshed after RemoveAt;
		// finished sources move to the dead pool for reuse.
		int count = AudioSourceActivePool.Count;
		for(int i=0;i<count;) 
		{
			if(!AudioSourceActivePool[i].isPlaying)
			{
				AudioSource deadAudioSource = AudioSourceActivePool[i];
				AudioSourceActivePool.RemoveAt(i);
				count = AudioSourceActivePool.Count;
				AudioSourceDeadPool.Add(deadAudioSource);
			}
			else
				i++;
		}
	}

	void OnDisable() 
	{
		//When app become background, stop all sound fadeout
		StopAllCoroutines();
	}

	#region public property and func
	public static SoundController Instance 
	{
		get { return m_instance; }
	}

	/// <summary>
	/// Sound volume
	/// </summary>
	public float SoundVol 
	{
		get { return m_soundVol; }
		set 
		{
			m_soundVol = value;
			PlayerPrefs.SetFloat("SoundVol", m_soundVol);
		}
	}

	/// <summary>
	/// Play the specified clip.
	/// </summary>
	/// <param name="clipType">Clip type.</param>
	public AudioSource PlayClip(eSoundType clipType) 
	{
		return PlayClip(clipType, Vector3.zero);
	}

	/// <summary>
	/// Plays the clip
	/// <param name="clipType">Clip type</param>
	/// <param name="pos">Position</param>
	/// </summary>
	public AudioSource PlayClip(eSoundType clipType, Vector3 pos) 
	{
		// Each eSoundType played needs an entry in AudioClipList, or .SoundClip throws.
		AudioClip clip = AudioClipList.Find(d=> d.SoundType == clipType).SoundClip;
		return PlayClip(clip, pos);
	}

	/// <summary>
	/// Plays the clip.
	/// </summary>
	/// <param name="clip">Clip.</param>
	/// <param name="pos">Position.</param>
	public AudioSource PlayClip(AudioClip clip, Vector3 pos) 
	{
		// Muted: no source is used and null is returned, so callers must handle null.
		if(SoundVol == 0)
			return null;

		AudioSource current;
		// The oldest finished source is reused; a new persistent source is created only when none
		// is free.
		if(AudioSourceDeadPool.Count <= 0) 
		{
			GameObject source = new GameObject("audioSource");
			source.AddComponent<DontDestroyObject>();
			current = source.AddComponent<AudioSource>();
		} 
		else 
		{
			current = AudioSourceDeadPool[0];
			AudioSourceDeadPool.RemoveAt(0);
		}

		AudioSourceActivePool.Add(current);
		current.transform.position = pos;
		current.clip = clip;
		// Volume is fixed at play time; changing SoundVol does not affect clips already playing.
		current.volume = SoundVol;
		current.Play();

		return current;
	}

	/// <summary>
	/// Fades the out sfx.
	/// </summary>
	/// <param name="source">Source.</param>
	public void FadeOutSFX(AudioSource source) 
	{
		// Only a source still in the active pool is faded.
		if(AudioSourceActivePool.Contains(source) ==true)
			StartCoroutine ("FadeOut", source);
	}
	#endregion



	#region private func
	IEnumerator FadeOut(AudioSource source) 
	{
		// Fades at about 1 per second, so a clip at 1.0 stops in about a second; once stopped,
		// Update moves it to the dead pool.
		while(source != null && source.volume > 0.0f) 
		{
			source.volume -= Time.deltaTime;
			if(source.volume <= 0.0f) 
			{
				source.volume = 0.0f;
				source.Stop();
			}

			yield return new WaitForEndOfFrame();
		}
	}
	#endregion

}
