/*
 * Drives one modal pop-up and a loading overlay that share a single canvas. OpenPopUp fills the
 * title and description, switches buttons and icons per TYPE, records the type in CURRENT_ACTION
 * and animates the panel in. Submit later reads CURRENT_ACTION to choose what the confirm press
 * does, then closes through ClosingPopUp, whose callback runs the follow-up work. Fades and zooms
 * are local coroutines that raise static busy flags, and ShowingPopUp and ClosingPopUp check those
 * flags before animating. ShowProgressBar and HideProgressBar use the same canvas but separate
 * objects and the Actions animation helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using com.ralvetro.services.Analytics;

public class Notification : TimeScaleIndependentUpdate {

    /* ========================= STATIC ============================ */

    public static Notification Instance;

    /// <summary>
    /// Set only by OneTimeWowPanda. Being static, it outlives this component, and Awake clears it
    /// again.
    /// </summary>
    public static bool isToShowWowPanda = false;
    /// <summary>
    /// Every fade or zoom started here shares these two static flags. When animations overlap, the
    /// first one to finish clears its flag while the others may still be running.
    /// </summary>
    public static bool isNotificationZoomBusy = false;
    public static bool isNotificationFadeBusy = false;
    public GameObject canvas;

    /* ========================= PUBLIC ============================ */

    public TYPE CURRENT_ACTION;

    public Image NotificationPanel;
    public Text UIPopUpTitle;
    public Text UIPopUpDescription;
    public GameObject UIParentPopUp;
    public GameObject UIRateImage;
    public GameObject UIRevivalImage;
    public GameObject UICoinRevivalImage;
    public GameObject UISuccessImage;
    public GameObject UIErrorImage;
    public GameObject UIPAUSEImage;
    public GameObject UIWowImage;

    public Image UISound;
    /// <summary>
    /// Indexed by position: 0 and 1 form a two-choice pair, 2 is a single button, 3 is shown only
    /// for WOW, and 4 and 5 only for PAUSE. buttonTexts uses the same indices, so buttons needs at
    /// least six entries and buttonTexts at least four.
    /// </summary>
    public GameObject[] buttons;
    public Text[] buttonTexts;

    public GameObject UIParentProgressBar;
    public GameObject UIProgressBarLoading;
    public Image UIProgressBarPanel;

    /* ========================= PRIVATE ============================ */

    public enum TYPE {
        ERROR, SUCCESS, RATE, REVIVAL, COIN_REVIVAL, ERROR_REVIVAL, PAUSE, WOW, EXIT
    }

    /// <summary>
    /// Besides the Submit callbacks, the callback of the no-argument ClosePopUp also clears this.
    /// </summary>
    private bool isClicked;
    
    /* ========================== BODY ============================= */

    public bool isOpened;

    /// <summary>
    /// Statics survive scene loads, so the busy flags are reset here. Otherwise a coroutine stopped
    /// mid-animation would leave a flag true, blocking ShowingPopUp or stalling ClosingPopUp.
    /// pauseWhenGameIsPaused is inherited from TimeScaleIndependentUpdate and is set false here.
    /// </summary>
    protected override void Awake() {
        if (Instance == null) Instance = this;
        pauseWhenGameIsPaused = false;
        isNotificationZoomBusy = false;
        isNotificationFadeBusy = false;
        isToShowWowPanda = false;
    }

    protected override void Update() {
        base.Update();
    }

    /// <summary>
    /// The callback receives true after the overlay fade starts and the loading image has zoomed up
    /// and back down. It is not called if the coroutine stops first.
    /// </summary>
    public void ShowProgressBar(Action<bool> isShowing) {
        StartCoroutine(ShowingProgressBar(isShown => isShowing(isShown == true)));
    }

	public void HideProgressBar() {
		StartCoroutine(HidingProgressBar());
	}
    
    /// <summary>
    /// While Navigation reports loading, this returns with nothing changed, so no pop-up appears
    /// and CURRENT_ACTION keeps its previous type.
    /// </summary>
    public void OpenPopUp(string title, string description, TYPE T) {

        if (Navigation.Instance.isInLoading)
            return;
        
        // showing BACKGROUND
        isOpened = true;
        canvas.SetActive(true);
        // This background fade starts for every type, PAUSE included, and raises the fade flag
        // that ClosingPopUp waits on.
        StartCoroutine(_FadeTo(NotificationPanel, 0.9f, 0.2f));
        
        // showing CONTENT
        UIPopUpTitle.text = title;
        UIPopUpDescription.text = description;

        // Each case sets all six buttons and all seven icons explicitly, so no button or icon
        // state from the previous pop-up carries over. Every TYPE value has a case.
        switch (T) {

            case TYPE.SUCCESS:

                buttons[0].SetActive(false);
                buttons[1].SetActive(false);
                buttons[2].SetActive(true);
                buttons[3].SetActive(false);
                buttons[4].SetActive(false);
                buttons[5].SetActive(false);
                
                buttonTexts[2].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.ok));
                
                CURRENT_ACTION = TYPE.SUCCESS;
                UISuccessImage.SetActive(true);
                UIRevivalImage.SetActive(false);
                UICoinRevivalImage.SetActive(false);
                UIErrorImage.SetActive(false);
                UIPAUSEImage.SetActive(false);
                UIRateImage.SetActive(false);
                UIWowImage.SetActive(false);

                StartCoroutine(ShowingPopUp());

                break;
            case TYPE.ERROR:

                buttons[0].SetActive(false);
                buttons[1].SetActive(false);
                buttons[2].SetActive(true);
                buttons[3].SetActive(false);
                buttons[4].SetActive(false);
                buttons[5].SetActive(false);

                buttonTexts[2].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.ok));

                CURRENT_ACTION = TYPE.ERROR;
                UISuccessImage.SetActive(false);
                UIRevivalImage.SetActive(false);
                UICoinRevivalImage.SetActive(false);
                UIErrorImage.SetActive(true);
                UIRateImage.SetActive(false);
                UIPAUSEImage.SetActive(false);
                UIWowImage.SetActive(false);

                StartCoroutine(ShowingPopUp());

                break;
            // Laid out exactly like ERROR. Submit tells them apart and reloads gameplay after the
            // close.
            case TYPE.ERROR_REVIVAL:

                buttons[0].SetActive(false);
                buttons[1].SetActive(false);
                buttons[2].SetActive(true);
                buttons[3].SetActive(false);
                buttons[4].SetActive(false);
                buttons[5].SetActive(false);

                buttonTexts[2].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.ok));

                CURRENT_ACTION = TYPE.ERROR_REVIVAL;
                UISuccessImage.SetActive(false);
                UIRevivalImage.SetActive(false);
                UICoinRevivalImage.SetActive(false);
                UIErrorImage.SetActive(true);
                UIRateImage.SetActive(false);
                UIPAUSEImage.SetActive(false);
                UIWowImage.SetActive(false);

                StartCoroutine(ShowingPopUp());

                break;
            // REVIVAL and COIN_REVIVAL share the resume/no pair and differ only in the icon.
            // Submit and ClosePopUp act differently for each.
            case TYPE.REVIVAL:

                buttons[0].SetActive(true);
                buttons[1].SetActive(true);
                buttons[2].SetActive(false);
                buttons[3].SetActive(false);
                buttons[4].SetActive(false);
                buttons[5].SetActive(false);

                buttonTexts[0].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.resume));
                buttonTexts[1].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.no));
                
                CURRENT_ACTION = TYPE.REVIVAL;
                UISuccessImage.SetActive(false);
                UIRevivalImage.SetActive(true);
                UICoinRevivalImage.SetActive(false);
                UIErrorImage.SetActive(false);
                UIRateImage.SetActive(false);
                UIPAUSEImage.SetActive(false);
                UIWowImage.SetActive(false);

                StartCoroutine(ShowingPopUp());

                break;
            case TYPE.COIN_REVIVAL:

                buttons[0].SetActive(true);
                buttons[1].SetActive(true);
                buttons[2].SetActive(false);
                buttons[3].SetActive(false);
                buttons[4].SetActive(false);
                buttons[5].SetActive(false);

                buttonTexts[0].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.resume));
                buttonTexts[1].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.no));

                CURRENT_ACTION = TYPE.COIN_REVIVAL;
                UISuccessImage.SetActive(false);
                UIRevivalImage.SetActive(false);
                UICoinRevivalImage.SetActive(true);
                UIErrorImage.SetActive(false);
                UIRateImage.SetActive(false);
                UIPAUSEImage.SetActive(false);
                UIWowImage.SetActive(false);

                StartCoroutine(ShowingPopUp());

                break;
            case TYPE.RATE:

                buttons[0].SetActive(true);
                buttons[1].SetActive(true);
                buttons[2].SetActive(false);
                buttons[3].SetActive(false);
                buttons[4].SetActive(false);
                buttons[5].SetActive(false);

                buttonTexts[0].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.yes));
                buttonTexts[1].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.no));

                CURRENT_ACTION = TYPE.RATE;
                UISuccessImage.SetActive(false);
                UIRevivalImage.SetActive(false);
                UICoinRevivalImage.SetActive(false);
                UIErrorImage.SetActive(false);
                UIRateImage.SetActive(true);
                UIPAUSEImage.SetActive(false);
                UIWowImage.SetActive(false);

                StartCoroutine(ShowingPopUp());

                break;
            // Only PAUSE shows three buttons and skips the zoom. ShowingPopUpInstantly sets the
            // final scale in the same frame, and the pause icon's scale is forced here as well.
            case TYPE.PAUSE:

                buttons[0].SetActive(false);
                buttons[1].SetActive(false);
                buttons[2].SetActive(true);
                buttons[3].SetActive(false);
                buttons[4].SetActive(true);
                buttons[5].SetActive(true);

                buttonTexts[2].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.resume));

                CURRENT_ACTION = TYPE.PAUSE;
                UISuccessImage.SetActive(false);
                UIRevivalImage.SetActive(false);
                UICoinRevivalImage.SetActive(false);
                UIErrorImage.SetActive(false);
                UIRateImage.SetActive(false);
                UIPAUSEImage.SetActive(true);
                UIPAUSEImage.transform.localScale = PV.V_1_1_1;
                UIWowImage.SetActive(false);

                ShowingPopUpInstantly();
                
                break;
			// A share button at index 3 next to the no button at index 1. Index 0 stays hidden.
			case TYPE.WOW:

				buttons[0].SetActive(false);
				buttons[1].SetActive(true);
				buttons[2].SetActive(false);
				buttons[3].SetActive(true);
                buttons[4].SetActive(false);
                buttons[5].SetActive(false);

                buttonTexts[3].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.share));
				buttonTexts[1].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.no));
				
                CURRENT_ACTION = TYPE.WOW;
                UISuccessImage.SetActive(false);
				UIRevivalImage.SetActive(false);
				UICoinRevivalImage.SetActive(false);
				UIErrorImage.SetActive(false);
				UIRateImage.SetActive(false);
				UIPAUSEImage.SetActive(false);
				UIWowImage.SetActive(true);

				StartCoroutine(ShowingPopUp());
				break;
            // EXIT reuses the error icon with a yes/no pair.
            case TYPE.EXIT:

                buttons[0].SetActive(true);
                buttons[1].SetActive(true);
                buttons[2].SetActive(false);
                buttons[3].SetActive(false);
                buttons[4].SetActive(false);
                buttons[5].SetActive(false);

                buttonTexts[0].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.yes));
                buttonTexts[1].text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.no));

                CURRENT_ACTION = TYPE.EXIT;
                UISuccessImage.SetActive(false);
                UIRevivalImage.SetActive(false);
                UICoinRevivalImage.SetActive(false);
                UIErrorImage.SetActive(true);
                UIRateImage.SetActive(false);
                UIPAUSEImage.SetActive(false);
                UIWowImage.SetActive(false);

                StartCoroutine(ShowingPopUp());

                break;
        }
    }

	/// <summary>
	/// Resumes first if time is stopped. For REVIVAL this path calls ReturnToMenu(0f) at once,
	/// before the close animation, whereas Submit's REVIVAL branch sets Manage.isToRevival and
	/// waits for the close.
	/// </summary>
	public void ClosePopUp() {

        if (Time.timeScale == 0)
            Manage.Instance.DoResume();

        if (CURRENT_ACTION == TYPE.REVIVAL)
            Manage.Instance.ReturnToMenu(0f);

        StartCoroutine(ClosingPopUp(isClosed => { GlobalData.isInPause = false; isClicked = false; }));
    }
    
    /// <summary>
    /// Runs only the close animation and the given callback. Unlike the no-argument overload, it
    /// does not resume, clear isInPause or reset isClicked; done must handle that.
    /// </summary>
    public void ClosePopUp(Action<bool> done) {
        StartCoroutine(ClosingPopUp(isClosed => done(isClosed == true)));
    }

    /// <summary>
    /// Handles the confirm button for the current popup type. isClicked blocks repeat presses until
    /// the close callback runs.
    /// </summary>
    public void Submit(bool loadMainMenu = false) {

        if (isClicked == false) {

            isClicked = true;

            switch (CURRENT_ACTION) {

                case TYPE.SUCCESS:
                
                    ClosePopUp(isClosed => isClicked = false);
                
                    break;
                case TYPE.ERROR:

                    ClosePopUp(isClosed => isClicked = false);
                    
                    break;
                case TYPE.ERROR_REVIVAL:

                    // The level load waits for the close callback, so the canvas is hidden before
                    // loading starts.
                    ClosePopUp(isClosed => { isClicked = false; Navigation.Instance.LoadLevel(Navigation.LEVEL.GAMEPLAY); });

                    break;
                case TYPE.RATE:

                    // ClosingPopUp has already cleared RateApp.isNeedToShow before this callback
                    // runs.
                    ClosePopUp(isClosed => {
                        AnalyticsService.Report("Rated");
                        Application.OpenURL("https://play.google.com/store/apps/details?id=com.ralvetro.carpenter");
                        isClicked = false;
                        RateApp.isNeedToShow = false;
                    });

                    break;
                case TYPE.REVIVAL:

						ClosePopUp (isClosed => {
                            AnalyticsService.Report("Expert_Revival_Took_By_Video");
                            Manage.isToRevival = true;
							Manage.Instance.ReturnToMenu (0f);
							isClicked = false;
						});

                    break;
                case TYPE.COIN_REVIVAL:

                    ClosePopUp(isClosed => {
                        // IAPStore.Take and DoRevive both run only after the close has finished.
                        IAPStore.Take("vc", 25);
                        Manage.Instance.DoRevive();
                        isClicked = false;
                    });

                    break;
                case TYPE.PAUSE:
                    
                    // Resuming before the close starts means the closing animation runs with time
                    // moving again.
                    Manage.Instance.DoResume();

                    ClosePopUp(isClosed => { GlobalData.isInPause = false; isClicked = false; });

                    // The flags are reset and the level load starts right away, without waiting
                    // for the close callback.
                    if (loadMainMenu) {
                        GlobalData.isInGamePlay = false;
                        GlobalData.isInGameOver = false;
                        GlobalData.isInTutorial = false;

                        Navigation.Instance.LoadLevel(Navigation.LEVEL.GAMEPLAY);
                    }

                    break;
				case TYPE.WOW:
                    // Sharing starts before the close animation, not in its callback.
                    FBActionHandler.Instance.ShareScoreOnFB(ScoreManager.Instance.GetHighScore());

					ClosePopUp(isClosed => isClicked = false);
				
                    break;
                case TYPE.EXIT:

                    ClosePopUp(isClosed => { GlobalData.isInPause = false; isClicked = false; });

                    // Quit is requested in the same call, without waiting for the close animation.
                    Application.Quit();

                    break;
            }
        }
    }

    /// <summary>
    /// Used only for PAUSE. It sets the panel alpha and pop-up scale directly and touches neither
    /// busy flag.
    /// </summary>
    private void ShowingPopUpInstantly() {
        canvas.SetActive(true);
        NotificationPanel.color = NotificationPanel.color.Alpha(220f);
        UIParentPopUp.transform.localScale = PV.V_1_1_1;
    }

    /// <summary>
    /// The overlay fade is started but not awaited. The two zoom steps are each followed by a wait
    /// before the callback fires.
    /// </summary>
    private IEnumerator ShowingProgressBar(Action<bool> isShown) {

        canvas.SetActive(true);
        StartCoroutine(Actions._FadeTo(UIProgressBarPanel, 0.9f, 0.2f));
        UIParentProgressBar.SetActive(true);
        StartCoroutine(Actions._ZoomTo(UIProgressBarLoading, PV.V_1P3_1P3_1P3, 0.2f));
        yield return PV.W_P2;
        StartCoroutine(Actions._ZoomTo(UIProgressBarLoading, PV.V_1_1_1, 0.2f));
        yield return PV.W_P2;

        isShown(true);
    }

	/// <summary>
	/// Mirrors ShowingProgressBar in reverse. Turning the canvas off at the end also hides any
	/// pop-up that is on it.
	/// </summary>
	private IEnumerator HidingProgressBar() {

		StartCoroutine(Actions._ZoomTo(UIProgressBarLoading, PV.V_1P3_1P3_1P3, 0.2f));
		yield return PV.W_P2;
		StartCoroutine(Actions._ZoomTo(UIProgressBarLoading, PV.V_0_0_0, 0.2f));
		StartCoroutine (Actions._FadeTo (UIProgressBarPanel, -0.1f, 0.2f));
		yield return PV.W_P2;
		UIParentProgressBar.SetActive(false);
		canvas.SetActive(false);
	}

    /// <summary>
    /// If any zoom is running, including a closing one, the whole animation is skipped and the
    /// pop-up is left at whatever scale that zoom reaches.
    /// </summary>
    private IEnumerator ShowingPopUp() {

        if (isNotificationZoomBusy)
            yield break;

        StartCoroutine(_ZoomTo(UIParentPopUp, PV.V_1P3_1P3_1P3, 0.2f));
        yield return PV.W_P2;
        StartCoroutine(_ZoomTo(UIParentPopUp, PV.V_1_1_1, 0.2f));
    }

    private IEnumerator ClosingPopUp(Action<bool> isClosed) {

        // If a fade is still running, for example the 0.2 second opening fade, the close waits
        // for it to end.
        while (isNotificationFadeBusy)
            yield return null;

        // Every close clears this, whatever the pop-up type.
        RateApp.isNeedToShow = false;
        // The overshoot runs only if the pop-up is open, but the wait below runs regardless, so
        // closing an unopened pop-up still takes both waits.
        if (isOpened)
            StartCoroutine(_ZoomTo(UIParentPopUp, PV.V_1P3_1P3_1P3, 0.2f));
        yield return PV.W_P2;
        // Shrink and fade run together. The canvas is turned off only after the second wait.
        StartCoroutine(_ZoomTo(UIParentPopUp, PV.V_0_0_0, 0.2f));
        StartCoroutine(_FadeTo(NotificationPanel, -0.1f, 0.2f));
        yield return PV.W_P2;
        
        isOpened = false;
        canvas.SetActive(false);

        // Called after isOpened is false and the canvas is off, so a callback may open a new
        // pop-up.
        isClosed(true);

        yield return null;
    }

    public void ButtonSound() {
        SoundManager.Instance.PlaySound(SoundManager.Instance.button);
    }

    public void ToggleSound() {
        SoundManager.Instance.ToggleSound();
    }

    /// <summary>
    /// t is used before it is advanced by the inherited deltaTime divided by duration. For example,
    /// with duration 0.2 and a 0.05 step, alphas at t = 0, 0.25, 0.5 and 0.75 are written, and the
    /// loop exits at t = 1 without writing the target value.
    /// </summary>
    private IEnumerator _FadeTo(Image image, float aValue, float duration) {

        isNotificationFadeBusy = true;

        Color a = image.color;
        float alpha = a.a;

        for (float t = 0f; t < 1f; t += deltaTime / duration) {
            image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(alpha, aValue, t));
            yield return null;
        }

        isNotificationFadeBusy = false;
    }

    /// <summary>
    /// t is advanced before the lerp, and Vector3.Lerp clamps t, so the last frame lands exactly on
    /// scale. With duration 0.2 and 0.05 s frames it writes t = 0.25, 0.5, 0.75 and 1. This uses
    /// Time.deltaTime rather than the inherited deltaTime that _FadeTo uses.
    /// </summary>
    private IEnumerator _ZoomTo(GameObject gameObject, Vector3 scale, float duration) {
        
		isNotificationZoomBusy = true;

		Vector3 startScale = gameObject.transform.localScale;

		for (float t = 0f; t < 1f; ) {
			
			t += Time.deltaTime / duration;
			gameObject.transform.localScale = Vector3.Lerp(startScale, scale, t);
			yield return null;
		}

		isNotificationZoomBusy = false;
	}

	/// <summary>
	/// Opens the WOW pop-up only while the stored CONSTANT.WOW_POP_UP_SHOW flag is false and
	/// ScoreManager.score is at least CONSTRAIN.SCORE_TO_SHOW_WOW.
	/// </summary>
	public void OneTimeWowPanda() {
        
		if (PlayerPrefsX.GetBool(CONSTANT.WOW_POP_UP_SHOW) == false) {

            if (ScoreManager.score >= CONSTRAIN.SCORE_TO_SHOW_WOW) {

                isToShowWowPanda = true;

                OpenPopUp(Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.share)), Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.wow_panda)), TYPE.WOW);

                // Stored after OpenPopUp whether or not it returned early during loading, so later
                // calls never retry.
                PlayerPrefsX.SetBool(CONSTANT.WOW_POP_UP_SHOW, true);
            }
		}
	}
}
