/*
 * Keeps one scene-persistent sound player that plays named one-shot effects. Reading Instance when
 * none exists instantiates a prefab from Resources; its Awake records the component and keeps it
 * alive across scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	[Serializable]
	public class SFX
	{
		public string id;
		public AudioClip clip;
	}

    public static AudioManager Instance
    {
		get {
			if (null == s_instance)
				s_instance = Instantiate(Resources.Load("[AudioManager]") as GameObject).GetComponent<AudioManager>();

			return s_instance;
		}
    }

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void PlayOneShot(string id)
	{
		// Every entry whose id matches is played, so duplicate ids sound together and an unknown
		// id plays nothing.
		foreach (SFX sfx in m_sfx) {
			if (sfx.id == id)
				m_oneShotSFXSource.PlayOneShot(sfx.clip);
		}
	}

	public static AudioManager s_instance;
    public AudioSource m_musicSource;
    public AudioSource m_oneShotSFXSource;
    public List<SFX> m_sfx;
}
