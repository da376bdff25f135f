/*
 * The 750x1334 canvas design size, a colour converter and the canvas width when the canvas is
 * fitted by height.
 */
using UnityEngine;

public class Init : MonoBehaviour {
    //画布的设计宽高
    public static float preWidth = 750f;
    public static float preHeight = 1334f;

    //0xRRGGBB转换成颜色
    public static Color HexToColor(int rgb)
    {
        // For example, 0xFF8000 gives r 1, g 128/255 and b 0.
        float r = ((rgb >> 16) & 0xFF) / 255f;
        float g = ((rgb >> 8) & 0xFF) / 255f;
        float b = (rgb & 0xFF) / 255f;
        return new Color(r, g, b, 1);
    }

    //当前屏幕上画布的宽度(按高度适配)
    public static float GetCanvasWidth()
    {
        // For example, a 1080x1920 screen gives 1080/1920*1334, about 750.4.
        return (float)Screen.width / Screen.height * preHeight;
    }
}
