/*
 * Abstract base for UI components; setActive changes the GameObject only when the requested state
 * differs from its current one.
 */
using UnityEngine;

public abstract class UIBehaviour : ToBehaviour
{
    protected UIBehaviour()
    {
    
    }

    public virtual void setActive(bool value)
    {
        if(this.gameObject.activeSelf == value)
            return;
        this.gameObject.SetActive(value);
    }
}
