/*
 * Opens and closes a settings popup with slide animations. Start records the popup's rest position
 * and hides it; ToggleSettings flips the static isSetting state, passes the new state to the
 * caller's callback, and hides or shows fbButton. The static isBusy flag is set for the length of
 * each Move, so toggles are ignored while an animation runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using UnityEngine.SceneManagement;


public class Settings : MonoBehaviour
{

    public static Settings Instance;

    public GameObject settingPanel;
    public GameObject settingPopup;

    public static bool isSetting = false;

    private Vector3 popUpTemPos;

    public static bool isBusy = false;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        isSetting = false;
        popUpTemPos = settingPopup.transform.localPosition;
        settingPopup.SetActive(false);
    }

    public void ToggleSettings(System.Action<bool> isSettingOn)
    {
        if (isSetting && !isBusy)
        {
            isSettingOn(false);
            isSetting = false;
            FBActionHandler.Instance.fbButton.SetActive(true);
            // Closing slides the popup back to the recorded rest position, after which Move
            // deactivates both the popup and the panel.
            StartCoroutine(Move(settingPopup, popUpTemPos, 0.25f, true));
        }
        else
        {
            if (!isBusy)
            {
                isSetting = true;
                isSettingOn(true);
                settingPopup.SetActive(true);
                StartCoroutine(EaseEffect());
                settingPanel.SetActive(true);
                FBActionHandler.Instance.fbButton.SetActive(false);
            }
        }
    }

    public IEnumerator Move(GameObject gameObject, Vector3 position, float duration, bool isCloseing = false)
    {
        isBusy = true;
        Vector3 startPosition = gameObject.transform.localPosition;
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / duration;
            // Lerp clamps t to 1, so an overshooting last step still lands exactly on position.
            gameObject.transform.localPosition = Vector3.Lerp(startPosition, position, t);
            yield return null;
        }
        if (isCloseing)
        {
            settingPopup.SetActive(false);
            settingPanel.SetActive(false);
        }
        isBusy = false;

    }

    IEnumerator EaseEffect()
    {
        StartCoroutine(Move(settingPopup, new Vector3(30f, 0f, 0f), 0.5f));
        // The popup first slides to x 30 over half a second, then after waiting PV.W_P5 slides to
        // PV.V_0_0_0 over 0.15 seconds.
        yield return PV.W_P5;
        StartCoroutine(Move(settingPopup, PV.V_0_0_0, 0.15f));
    }

    public void CloseSetting()
    {
        // Only closes in the GAMEPLAY scene, build index 0; elsewhere the call does nothing.
        if (SceneManager.GetActiveScene().buildIndex == (int)Navigation.LEVEL.GAMEPLAY && isSetting)
        {
            // The callback is empty; only ToggleSettings' own closing steps run.
            ToggleSettings(isSettingClose =>
            {
                if (isSettingClose)
                {

                }
            });
        }
    }

}
