/*
 * Applies the fps field as the application's target frame rate on Awake.
 */
using UnityEngine;

public class FPSHandler : MonoBehaviour
{
    public int fps = 60;
    public static float currentFps;

    void Awake()
    {
        Application.targetFrameRate = fps;
    }


}
