/*
 * UI Graphic whose material and vertex dirty requests do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class NoDrawingRayCast : Graphic
{


    public override void SetMaterialDirty()
    { return; }

    public override void SetVerticesDirty()
    { return; }

}
