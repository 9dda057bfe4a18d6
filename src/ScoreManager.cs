using UnityEngine;

public class ScoreManager : MonoBehaviour {

    public static ScoreManager Instance;

    public static int score;
    public static int highScore;

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }
        GetHighScore();
    }

    /// <summary>
    /// Reads the saved high score and keeps it in highScore.
    /// </summary>
    public int GetHighScore() {
        highScore = PlayerPrefs.GetInt(CONSTANT.KEY_HS);
        return highScore;
    }
}
