/*
 * Controls scene changes and the full-screen fade panel, and routes the Escape key. A load first
 * fades the panel to opaque, waits fadeSpeed seconds, then starts the async scene load. The
 * sceneLoaded handler then clears the loading flag and fades back in. Escape closes whichever
 * overlay is open, in a fixed priority order, and otherwise goes back.
 */
using System.Collections;
using System.Linq.Expressions;
using com.ralvetro.services.PushNotificationService;
using UnityApp.HouseAd;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Navigation : MonoBehaviour {
	/// <summary>
	/// These values are cast to build indices, so their order must match the scene order in build
	/// settings, with GAMEPLAY at index 0.
	/// </summary>
	public enum LEVEL {
		GAMEPLAY,
		STAT,
		LANGUAGE,
		MORE_GAMES,
        PURCHASE,
        FORTUNE_WHEEL
	}

	public static Navigation Instance;

	public bool isDebug;
	public Image loadingPanel;
	public bool isInLoading;
	public float fadeSpeed = 0.25f;

	/// <summary>
	/// Starting opaque with direction -1 makes each new instance fade in from a covered screen.
	/// </summary>
	private float alpha = 1f;
	private int fadeDir = -1;

	void Awake() {
		if (Instance == null) {
			Instance = this;
		}
	}

	public void LoadLevel(string levelName) {
		StartCoroutine(Load(levelName));
	}

	public void LoadLevel(LEVEL levelNo) {
		StartCoroutine(Load((int)levelNo));
	}

	public void LoadLevelWithWait(LEVEL levelNo, float duration) {
		StartCoroutine(Load((int)levelNo, duration));
	}
		

	void Update() {
		// With fadeSpeed 0.25, alpha changes by 4 per second, so a full fade takes a quarter
		// second; at 60 fps each frame steps about 0.067.
		alpha += fadeDir * (Time.deltaTime / fadeSpeed);
		alpha = Mathf.Clamp01(alpha);
		loadingPanel.color = new Color (loadingPanel.color.r, loadingPanel.color.g, loadingPanel.color.b, alpha);
        
		// Escape is ignored while loading, and the first matching branch wins, so an open push
		// notification or featured ad closes before gameplay can be paused.
		if (Input.GetKeyUp(KeyCode.Escape) && !isInLoading) {
			if (PushNotification.Instance != null && PushNotification.isNotificationPopUpOpen) {
				PushNotification.Instance.HideNotification ();
			} else if (FeaturedAdUi.isOpen()) {
				FeaturedAdUi.Close ();
			} else if (GlobalData.isInGamePlay && !GlobalData.isInTutorial && !GlobalData.isInPause) {
                    Manage.Instance.DoPause ();
			} else if (Notification.Instance.isOpened) {
				Notification.Instance.ClosePopUp ();
			} else if (GlobalData.isInTutorial) {
				Manage.Instance.CancleTutorial ();
			} else if (Settings.isSetting && SceneManager.GetActiveScene ().buildIndex == (int)LEVEL.GAMEPLAY) {
				Settings.Instance.CloseSetting ();
			} else if (FBActionHandler.isFbOpen) {
				FBActionHandler.Instance.ToggleFBBar (FBActionHandler.Instance.fbButton.transform);
			} else {
				Back ();
			}
		}
	}

	public void Back() {
		// In the gameplay scene Back asks whether to quit; in any other scene it returns to
		// gameplay.
		if (SceneManager.GetActiveScene ().buildIndex == (int)LEVEL.GAMEPLAY) {
			Notification.Instance.OpenPopUp (
				Localize.Instance.GetTextValue (Localize.GetMemberName (() => Messages.exit)),
				Localize.Instance.GetTextValue (Localize.GetMemberName (() => Messages.quit_game)),
				Notification.TYPE.EXIT);
		} else {
			GlobalData.isInGameOver = false;
			LoadLevel (LEVEL.GAMEPLAY);
		}
	}

    void OnApplicationPause () {
        if (GlobalData.isInGamePlay) {
            Manage.Instance.DoPause ();
        }
    }

	private IEnumerator Load(string levelName)
	{
		// isInLoading blocks a second load until OnSceneLoaded clears it, and a blocked call
		// simply ends.
		if (!isInLoading) {
			isInLoading = true;
			BeginFade(+1);
			yield return new WaitForSeconds (fadeSpeed);
			SceneManager.LoadSceneAsync(levelName);
		}
	}

	private IEnumerator Load(int levelNo)
	{
		if (!isInLoading) {
			isInLoading = true;
			BeginFade(+1);
			yield return new WaitForSeconds (fadeSpeed);
			SceneManager.LoadSceneAsync(levelNo);
		}
	}

	private IEnumerator Load(int levelNo, float duration)
	{
		if (!isInLoading) {
			isInLoading = true;
			// The delay runs before the fade, so the current scene stays visible for duration
			// seconds.
			yield return new WaitForSeconds (duration);
			BeginFade(+1);
			yield return new WaitForSeconds (fadeSpeed);
			SceneManager.LoadSceneAsync(levelNo);
		}
	}
		
	public float BeginFade(int direction) {
		fadeDir = direction;
		return fadeSpeed;
	}

	public void FadeInOut() {
		StartCoroutine (FadingInOut ());
	}

	private IEnumerator FadingInOut() {
		fadeDir = +1;
		yield return PV.W_P3;
		fadeDir = -1;
		yield return PV.W_P3;
	}

	void OnEnable() {
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDisable() {
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		isInLoading = false;
		BeginFade (-1);
		FBActionHandler.Instance.fbButton.SetActive (false);
	}
}
