/*
 * Returns the whole screen as the safe area, e.g. Rect(0, 0, 1080, 1920) on a 1080×1920 screen.
 */
using UnityEngine;

public class MySDK {
    //万能适配
    public static Rect GetSafeArea()
    {
        var x = Screen.width;
        var y = Screen.height;
        var rect = new Rect(0, 0, x, y);
        return rect;
    }
}
