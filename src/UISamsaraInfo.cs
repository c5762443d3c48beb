/*
 * Window with a public color array; OnInit only calls the base.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISamsaraInfo : Window
{
    public Color[] LiudaoColor;

	protected override bool OnInit()
    {
        base.OnInit();

        return true;
    }

}
