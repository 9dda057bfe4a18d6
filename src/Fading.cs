using UnityEngine;
using UnityEngine.SceneManagement;

public class Fading : MonoBehaviour
{
    public Texture2D fadeOutTexture;
    public float fadeSpeed = 0.8f;

    private float alpha = 1f;
    int fadeDir = -1;

    // Update is called once per frame
    void Update()
    {
        // fadeDir -1 lowers alpha and 1 raises it at fadeSpeed per second, clamped to 0..1, so at
        // 0.8 a full fade takes 1.25 s.
        alpha += fadeDir * fadeSpeed * Time.deltaTime;
        alpha = Mathf.Clamp01(alpha);
    }

    void OnGUI()
    {
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
        GUI.depth = -1000;
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture);
    }

    /// <summary>
    /// Returns the seconds a full fade takes, so a caller can wait on it before loading a scene.
    /// </summary>
    public float BeginFade(int direction)
    {
        fadeDir = direction;
        return 1f / fadeSpeed;
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Every loaded scene starts fading alpha back down toward 0.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        BeginFade(-1);
    }
}
