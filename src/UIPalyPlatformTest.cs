/*
 * Declares a window type whose only member is an empty constructor.
 */
using UnityEngine.UI;

public class UIPalyPlatformTest : Window
{
    public UIPalyPlatformTest()
    {

    }
}
