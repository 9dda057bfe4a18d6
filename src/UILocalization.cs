/*
 * At Start, fills this object's Text with the Localize value keyed by its name, upper-cased unless
 * isToCapital is off. A missing key gives empty text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILocalization : MonoBehaviour {
	public bool isToCapital = true;

	private string holderString;

	// Use this for initialization
	void Start () {
		if (Localize.Instance != null) {
			holderString = Localize.Instance.GetTextValue (this.gameObject.name);
			if (isToCapital) {
				holderString = holderString.ToUpper ();
			}
			this.gameObject.GetComponent<Text> ().text = holderString;
		}
	}
}
