using System.Collections;
using UnityEngine;

/// <summary>
/// Waits delayFrame frames, then toggles the object off and on. The component removes itself on the
/// first Update after the toggle.
/// </summary>
public class SetActiveFlaseTrue : MonoBehaviour
{
    public int delayFrame = 1;
    IEnumerator Start()
    {
        while(delayFrame-- > 0)
        {
            yield return null;
        }
        // Turning the object off and on again runs OnDisable and OnEnable on its components.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
    void Update()
    {
        if (delayFrame < 0)
            Destroy(this);
    }
}
