using UnityEngine;

/// <summary>
/// A ToBehaviour whose OnUpdate is called every frame with the frame time.
/// </summary>
public class UpdateBehaviour : ToBehaviour
{
    protected virtual void Update()
    {
        OnUpdate(Time.deltaTime);
    }

    protected virtual void OnUpdate(float deltaTime)
    {
    }
}
