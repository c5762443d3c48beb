/*
 * Holds the general and background music volume scales, clamps them to 0..1, stores them in
 * Game.Setting and raises OnVolumeScaleChanged so GameAudio components rescale.
 */
using UnityEngine;

public class GameAudioManager : MonoSingleton<GameAudioManager> {
	
	private float m_volumescale = 1.0f;
	private float m_volumeBGscale = 1.0f;
	
	int AudioMask = 0x007F;
	
	public System.Action OnVolumeScaleChanged;
	public float VolumeScale
	{
		get
		{
			return m_volumescale;
		}
		set
		{
			m_volumescale = Mathf.Clamp01(value);
			Game.Setting.AudioOther = m_volumescale;
			if(OnVolumeScaleChanged != null)
				OnVolumeScaleChanged();
		}
	}
	
	public float VolumeBGScale
	{
		get
		{
			return m_volumeBGscale;
		}
		set
		{
			m_volumeBGscale = Mathf.Clamp01(value);
			Game.Setting.AudioBG = m_volumeBGscale;
			
			if(OnVolumeScaleChanged != null)
				OnVolumeScaleChanged();
		}
	}
	
	/// <summary>
	/// Loads both scales from Game.Setting without clamping or writing them back, then notifies
	/// listeners.
	/// </summary>
	public void GameStart()
	{
		m_volumescale = Game.Setting.AudioOther;
		m_volumeBGscale = Game.Setting.AudioBG;
		
		if(OnVolumeScaleChanged != null)
			OnVolumeScaleChanged();
	}
}
