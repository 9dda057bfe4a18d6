/*
 * Creates gift popups under the GiftNotification that registered first, fills in each popup's
 * sender name, picture and gift count, and activates each one after a delay that grows with every
 * call.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

public class GiftNotification : MonoBehaviour {

	public static GiftNotification Instance;

	public GameObject GiftPopup;

	int count;

	void Awake()
	{
		if (Instance == null) {
			Instance = this;
		}
	}

	public void ShowGiftNotif(string name, Sprite image, int giftCount)
	{
		count ++;
		GameObject giftObj = Instantiate(GiftPopup);
		GiftPopup giftScript = giftObj.GetComponent<GiftPopup>();
		
		giftObj.transform.SetParent(GiftNotification.Instance.transform);
		giftObj.transform.localScale = Vector3.one;
		giftObj.transform.localPosition = Vector3.zero;
		giftObj.transform.localEulerAngles = Vector3.zero;
		
		giftScript.userName.text = name;
		giftScript.userPic.sprite = image;
		giftScript.giftStar.text = giftCount+"";
		
		StartCoroutine(EnableGiftPopup(giftObj) );
	}

	IEnumerator EnableGiftPopup(GameObject go)
	{
		// count never decreases, so the nth popup waits n times 3 seconds: 3 s for the first and 6
		// s for the second. The event fires even if the popup was destroyed in the meantime.
		yield return new WaitForSeconds(count * 3);
		FBActionHandler.FireFBEvent(FB_EVENTS.GIFT_RECEIVE_SUCCESS);
		if (go) {
			go.SetActive (true);
		}
	}
}
