/*
 * Lose-result window with no behaviour beyond its Window base.
 */
using UnityEngine;

public class UIFightLose : Window 
{
    public UIFightLose()
    {
    }
}
