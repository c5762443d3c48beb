/*
 * Update moves the animation on one frame for each 1/FPS seconds of scaled engine time, and it
 * catches up several frames in one call when it has to. Play resets the step and the clock and
 * shows the first frame. Pause and Resume only gate Update, and Stop clears the step without
 * changing the sprite on screen. m_show turns the step into a frame index, reversed when Forward
 * is false, and m_end finishes a round that does not loop.
 */
using System;
using UnityEngine;

/// <summary>
/// A frame animation: Frames are shown one after another on the SpriteRenderer of the object, FPS
/// a second of the engine clock, forwards or backwards. At the end it loops or ends: then AfterEnd
/// is applied and OnEndCallback runs. OnFrameCallBack gets the index of each new frame.
/// </summary>
public class XYZAnimation : MonoBehaviour
{
    public Sprite[] Frames = new Sprite[0];
    public int FPS = 12;
    /// <summary>How many times faster than FPS the frames run (the battle's speed-up).</summary>
    public int PlaySpeedScale = 1;
    public bool AutoPlay = true;
    public bool AutoPlayAudio;
    public bool Forward = true;
    public bool UseNativeSize = true;
    public Vector3 Scale = Vector3.one;
    public Camera Camera;
    public AnimationLoopType Loop = AnimationLoopType.No;
    public AnimationEndState AfterEnd = AnimationEndState.Stop;
    public Action OnEndCallback;
    public Action<int> OnFrameCallBack;

    bool m_playing;
    bool m_paused;
    int m_step;
    float m_time;

    /// <summary>
    /// Seconds one round takes; setting it changes FPS.
    /// </summary>
    public float AniTime
    {
        // For example, 24 frames at FPS 12 give 2 seconds, and an FPS of zero or below gives 0
        // instead of a division by it.
        get { return FPS > 0 ? GetFrameCount() / (float)FPS : 0f; }
        set
        {
            if (value > 0)
            {
                // Setting 2 seconds on 24 frames gives FPS 12, and the result is rounded and kept
                // at 1 or more, so 3 frames over 10 seconds give 1; zero and negative values are
                // ignored.
                FPS = Math.Max(1, (int)Math.Round(GetFrameCount() / value));
            }
        }
    }

    SpriteRenderer m_renderer
    {
        get
        {
            // The renderer is looked up on each use and added when missing, so the colour and
            // sorting setters and m_show never get a null renderer.
            SpriteRenderer r = GetComponent<SpriteRenderer>();
            return r != null ? r : gameObject.AddComponent<SpriteRenderer>();
        }
    }

    public int GetFrameCount()
    {
        return Frames == null ? 0 : Frames.Length;
    }

    void Start()
    {
        if (AutoPlay)
        {
            Play();
        }
    }

    public void Play(Transform parent, Vector3 localPosition)
    {
        transform.SetParent(parent);
        transform.localPosition = localPosition;
        Play();
    }

    public void Play()
    {
        gameObject.SetActive(true);
        m_playing = true;
        m_paused = false;
        // Play shows the first frame at once but does not pass it to OnFrameCallBack, which only
        // hears of frames reached in Update.
        m_step = 0;
        m_time = 0;
        m_show();
        if (AutoPlayAudio)
        {
            AudioSource audio = GetComponent<AudioSource>();
            if (audio != null)
            {
                audio.Play();
            }
        }
    }

    public void Stop()
    {
        m_playing = false;
        m_paused = false;
        m_step = 0;
    }

    public void Pause()
    {
        m_paused = true;
    }

    public void Resume()
    {
        m_paused = false;
    }

    public void SetColor(Color color)
    {
        m_renderer.color = color;
    }

    public void SetSortingOrder(int order)
    {
        m_renderer.sortingOrder = order;
    }

    public void SetSortingLayerName(string layer)
    {
        m_renderer.sortingLayerName = layer;
    }

    public void SetSortingLayer(int layer)
    {
        // This sets the object's layer, which cameras cull by, not the renderer's sorting layer.
        gameObject.layer = layer;
    }

    void Update()
    {
        if (!m_playing || m_paused)
        {
            return;
        }
        int count = GetFrameCount();
        if (count == 0)
        {
            // Without frames a single round is over at once.
            if (Loop == AnimationLoopType.No)
            {
                m_end();
            }
            return;
        }
        // PlaySpeedScale and FPS below 1 both count as 1, so the frame time is never infinite or
        // negative.
        m_time += Time.deltaTime * Math.Max(PlaySpeedScale, 1);
        float frameTime = 1f / Math.Max(FPS, 1);
        // Several frames can pass in one slow Update: at FPS 12, speed 2 and a delta of 0.1 s,
        // m_time is 0.2 against a frame time of about 0.083, so two frames advance and about 0.033
        // s carries over. The flags are checked again because OnFrameCallBack may call Stop or
        // Pause.
        while (m_playing && !m_paused && m_time >= frameTime)
        {
            m_time -= frameTime;
            m_step++;
            if (m_step >= count)
            {
                // Any Loop value other than No wraps back to step 0, while with No the last frame
                // stays on screen for one frame time before the end.
                if (Loop == AnimationLoopType.No)
                {
                    m_end();
                    return;
                }
                m_step = 0;
            }
            int frame = m_show();
            if (OnFrameCallBack != null)
            {
                OnFrameCallBack(frame);
            }
        }
    }

    int m_show()
    {
        int count = GetFrameCount();
        if (count == 0)
        {
            return -1;
        }
        int frame = Forward ? m_step : count - 1 - m_step;
        m_renderer.sprite = Frames[frame];
        return frame;
    }

    void m_end()
    {
        // Playing is cleared before the callback runs, so OnEndCallback may call Play to restart.
        // Unity puts off Destroy to the end of the frame, so the callback still runs on a live
        // object.
        m_playing = false;
        if (AfterEnd == AnimationEndState.Hide)
        {
            gameObject.SetActive(false);
        }
        else if (AfterEnd == AnimationEndState.Destroy)
        {
            Destroy(gameObject);
        }
        if (OnEndCallback != null)
        {
            OnEndCallback();
        }
    }
}
