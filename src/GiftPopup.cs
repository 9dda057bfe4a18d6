/*
 * Holds one gift popup's name, picture and count fields; DeleteSelf destroys the popup's object.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftPopup : MonoBehaviour {

	public static GiftPopup Instance;

	public Text userName;
	public Image userPic;
	public Text giftStar;

	void Awake()
	{
		Instance = this;
	}

	void Start () {
		
	}

	public void DeleteSelf(){
		Destroy (gameObject);
	}
}
