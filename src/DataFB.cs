using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

using Facebook.Unity;
using Facebook.MiniJSON;
/// <summary>
///   This is a class to hold the information of a player 
///   who has just connected to the game through FB
/// </summary>
public class DataFB : MonoBehaviour {

    public Text userName;
    public Text scoreText;
    public Text rank;
    // Display the profile picture
    public Image userPic;

    public GameObject challengeButton, inviteButton, logoutButton;

    // Facebook users ID
    [HideInInspector] public string ID = string.Empty;
    [HideInInspector] public string score;

	/// <summary>
	/// Sends a challenge to the single friend shown on this row, using the ID stored when the row
	/// was built.
	/// </summary>
	public void ChallengeThisUser() {
        List<string> toSend = new List<string>();
        toSend.Add(ID);
        FBManager.Instance.RequestChallenge(toSend, 0);
	}

    public void SendGiftToThisUser() {
        List<string> toSend = new List<string>();
        toSend.Add(ID);
        // The 25 checked here matches the 25 "vc" taken on GIFT_SEND_SUCCESS in FBEventReceiver,
        // so the balance is only charged once the send succeeds.
        if (IAPStore.GetBalance("vc") >= 25) {
            FBManager.Instance.SendGift(toSend);
        } else {
            // With too little currency the gift is not sent; a sound plays and the currency
            // counter animates instead.
            SoundManager.Instance.PlaySound(SoundManager.Instance.notEnoughRuby); 
            ContextMenu.Instance.rubyInfo.GetComponent<Animator>().SetTrigger(CONSTANT.IS_TRIGGER);
        }
    }

    public void SendInvites() {
        FBManager.Instance.InviteNonAppUsers();
    }

    public void Logout() {
        FBActionHandler.Instance.FBLogout();
    }
}
