/*
 * Draws a crosshair texture centred on the screen through the immediate-mode GUI unless it is
 * hidden through HideCursor.
 */
using UnityEngine;

public class CrossHair : MonoBehaviour
{
    public Texture2D crosshairTexture;
    private bool hideCursor;
    public float baseScale = 1f;
    public bool HideCursor { set { hideCursor = value; } }

    void OnEnable()
    {
        if (crosshairTexture == null)
        {
            Debug.Log("No crosshair texture set in the Inspector");
        }
    }

    void OnGUI()
    {
        if (!hideCursor && crosshairTexture != null)
        {
            // The size scales with baseScale: a 32 by 32 texture at 1.5 becomes 48 by 48, placed
            // at 936, 516 on a 1920 by 1080 screen.
            float width = baseScale * crosshairTexture.width;
            float height = crosshairTexture.height * baseScale;
            GUI.DrawTexture(new Rect(Screen.width / 2 - width / 2, Screen.height / 2 - height / 2,
                                    width, height), crosshairTexture);
                                    
        }
    }
}
