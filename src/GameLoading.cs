using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading screen of the first scene: a tip text and a progress bar, shown while the game
/// loads and hidden once Percent reaches 1.
/// </summary>
public class GameLoading : MonoBehaviour
{
    public static GameLoading Instance { get; private set; }

    Text m_tips;
    Slider m_progress;

    void Awake()
    {
        Instance = this;
        m_tips = GetComponentInChildren<Text>(true);
        m_progress = GetComponentInChildren<Slider>(true);
    }

    string m_tipsText = string.Empty;
    public string Tips
    {
        get { return m_tipsText; }
        set
        {
            m_tipsText = value;
            Debug.Log(value);
            if (m_tips != null)
                m_tips.text = value;
        }
    }

    public float Percent { get; set; }

    public void Show()
    {
        Percent = 0;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (m_progress != null)
            m_progress.value = Percent;
        // The steps add up to 1 in floats, so a hair under 1 counts as done.
        if (Percent >= 0.999f)
            gameObject.SetActive(false);
    }
}
