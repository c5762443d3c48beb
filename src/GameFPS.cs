/*
 * Averages the frame rate over windows of fpsMeasuringDelta seconds and stores the result in the
 * static FPS, which any code can read.
 */
using UnityEngine;

public class GameFPS : MonoBehaviour 
{
	public float fpsMeasuringDelta = 2.0f;

	private float timePassed;
	private int m_FrameCount = 0;

	public static float FPS { get; private set;}

	void Start()
	{
		timePassed = 0.0f;
		FPS = 0;
	}
	
	void Update()
	{
		m_FrameCount = m_FrameCount + 1;
		timePassed = timePassed + Time.deltaTime;
		
		if (timePassed > fpsMeasuringDelta)
		{
			// Example: 121 frames over 2.01 seconds gives about 60.2.
			FPS = m_FrameCount / timePassed;
			timePassed = 0.0f;
			m_FrameCount = 0;
		}
		
	}
}
