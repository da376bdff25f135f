/*
 * Copies the whole screen into a new RGB texture, applies it and wraps it in a centre-pivot
 * sprite.
 */
using UnityEngine;

public class PrintScreen : MonoBehaviour {
    //截屏并返回截图的Sprite
    public Sprite PrintScreenAndShow()
    {
        Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
