/*
 * Drives a language picker in which each button's GameObject name is a language key. Choosing a
 * button switches Localize to that language, refreshes the page title and the score texts, then
 * highlights that button. Highlighting swaps the sprite on each button's child named "BG", so
 * every entry in buttons needs such a child with an Image.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class LanguagePage : MonoBehaviour {
	public GameObject parent;
	public Text languageTitle;

	public Sprite selectedLanguageButtonSprite;
	public Sprite deselectedLanguageButtonSprite;
	public GameObject[] buttons;

	/// <summary>
	/// In edit mode no Localize has run yet, so this matches against the static default, English.
	/// </summary>
	private void Start() {
		SelectAndDeselect (Localize.currentLanguage);
	}

	/// <summary>
	/// Localize must switch first, because the title lookup and the score refresh both read from
	/// its newly loaded table.
	/// </summary>
	public void ChangeLanguage(GameObject g) {
		Localize.Instance.ChangeLanguage (g.name);
		languageTitle.text = Localize.Instance.GetTextValue ("language");
		FBActionHandler.Instance.UpdateScoreLocalization ();
		SelectAndDeselect (g);
	}

	private void SelectAndDeselect(GameObject selectedButton) {
		for (var i = 0; i < buttons.Length; i++) {
			GameObject currentButton = buttons [i];
			if (selectedButton == currentButton) {
				Image background = currentButton.transform.Find ("BG").gameObject.GetComponent<Image> ();
				background.sprite = selectedLanguageButtonSprite;
			} else {
				Image background = currentButton.transform.Find ("BG").gameObject.GetComponent<Image> ();
				background.sprite = deselectedLanguageButtonSprite;
			}
		}
	}

	private void SelectAndDeselect(string selectedButtonName) {
		for (var i = 0; i < buttons.Length; i++) {
			GameObject currentButton = buttons [i];
			if (selectedButtonName == currentButton.name) {
				Image background = currentButton.transform.Find ("BG").gameObject.GetComponent<Image> ();
				background.sprite = selectedLanguageButtonSprite;
			} else {
				Image background = currentButton.transform.Find ("BG").gameObject.GetComponent<Image> ();
				background.sprite = deselectedLanguageButtonSprite;
			}
		}
	}
}
