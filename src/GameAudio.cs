/*
 * Plays sound through this GameObject's AudioSource at a base volume times GameAudioManager's BGM
 * scale when Type is BGM, or its general scale otherwise. Start and every public call go through
 * the lazy m_init, which subscribes to scale changes and caches the source.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
class GameAudio : MonoBehaviour {
	
	AudioSource m_audioResource = null;
	bool m_binited = false;
	public AudioType Type = AudioType.Normal;
	float m_volume = 1;
	bool m_bvolumeset = false;
	
	bool m_init()
	{
		if(m_binited)
			return true;
		
		GameAudioManager gam = MonoSingleton<GameAudioManager>.Instance;
		if(gam == null)
			return false;
		
		gam.OnVolumeScaleChanged += m_setvolume;
		
		m_audioResource = gameObject.GetComponent<AudioSource>();
		if(m_audioResource == null)
			return false;
		// The inspector volume becomes the base unless SetVolume already gave one; later scaling never overwrites it.
		if(!m_bvolumeset)
			m_volume = m_audioResource.volume;
		
		// Set before m_setvolume so that the nested m_init call it makes returns true at once
		// instead of recursing.
		m_binited = true;
		m_setvolume();
		
		return true;
	}
	
	void OnDestroy()
	{
		GameAudioManager gam = MonoSingleton<GameAudioManager>.Instance;
		if(gam == null)
			return;
		
		gam.OnVolumeScaleChanged -= m_setvolume;
	}
	
	void Start()
	{
		m_init();
	}
	
	void m_setvolume()
	{
		if(m_init())
		{
			float s = 1;
			if(Type == AudioType.BGM)
				s = MonoSingleton<GameAudioManager>.Instance.VolumeBGScale;
			else
				s = MonoSingleton<GameAudioManager>.Instance.VolumeScale;
			
			// Example: a base of 0.8 at scale 0.5 gives 0.4; a base of 2 from SetVolume at scale
			// 0.7 clamps to 1.
			m_audioResource.volume = Mathf.Clamp01(m_volume * s);
		}
	}
	
	public void SetVolume(float v)
	{
		m_volume = v;
		m_bvolumeset = true;
		m_setvolume();
	}
	
	public void Play()
	{
		if(m_init())
			m_audioResource.Play();
	}	
	
	public void Play(AudioClip clip)
	{
		if(!m_init())
			return;
		
		if(m_audioResource.isPlaying)
			m_audioResource.Stop();
		
		m_audioResource.clip = clip;
		m_audioResource.Play();
	}
	
	public void Stop()
	{
		if(!m_init())
			return;

		m_audioResource.Stop();
	}
}
