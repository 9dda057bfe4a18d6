using UnityEngine;

/// <summary>
/// The gameplay controller's pause, revival and return-to-menu steps that the screens call.
/// </summary>
public class Manage : MonoBehaviour {

    public static Manage Instance;

    /// <summary>
    /// Set when the player takes a revival, so the next round starts as a revival.
    /// </summary>
    public static bool isToRevival;

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }
    }

    public void DoPause() {
        Time.timeScale = 0;
        GlobalData.isInPause = true;
        Notification.Instance.OpenPopUp(
            Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.paused)),
            Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.resume_game)),
            Notification.TYPE.PAUSE);
    }

    /// <summary>
    /// Lets time run again; the pause flag is cleared when the pause popup has closed.
    /// </summary>
    public void DoResume() {
        Time.timeScale = 1;
    }

    public void CancleTutorial() {
        GlobalData.isInTutorial = false;
        ReturnToMenu(0f);
    }

    /// <summary>
    /// Ends the round and reloads GAMEPLAY, which opens on the menu, after delay seconds.
    /// </summary>
    public void ReturnToMenu(float delay) {
        GlobalData.isInGamePlay = false;
        GlobalData.isInGameOver = false;
        Navigation.Instance.LoadLevelWithWait(Navigation.LEVEL.GAMEPLAY, delay);
    }

    public void DoRevive() {
        GlobalData.isInGameOver = false;
        GlobalData.isInGamePlay = true;
    }
}
