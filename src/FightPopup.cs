/*
 * Copies the picture, name and score of two DataFB entries into this popup's two rank slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class FightPopup : MonoBehaviour {

	public Image rank1Icon;
	public Text rank1Name;
	public Text rank1Score;
	public Image rank2Icon;
	public Text rank2Name;
	public Text rank2Score;

	void Start () {
		
	}
	
	public void SetData(DataFB rank1, DataFB rank2)
	{
		rank1Icon.sprite = rank1.userPic.sprite;
		rank1Name.text = rank1.userName.text+"";
		rank1Score.text = rank1.score+"";
		rank2Icon.sprite = rank2.userPic.sprite;
		rank2Name.text = rank2.userName.text+"";
		rank2Score.text = rank2.score+"";
	}
}
