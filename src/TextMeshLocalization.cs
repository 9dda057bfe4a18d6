/*
 * At Start, sets this object's sorting order and fills its TextMesh with the Localize value keyed
 * by the object's name. It does nothing if no Localize instance exists.
 */
using UnityEngine;

public class TextMeshLocalization : MonoBehaviour {
    public bool isNewLineInstadeOfSpace;
    public int orderInLayer = 999;

    void Start() {
        if (Localize.Instance != null) {
            gameObject.GetComponent<MeshRenderer>().sortingOrder = orderInLayer;
            if (!isNewLineInstadeOfSpace) {
                gameObject.GetComponent<TextMesh>().text = Localize.Instance.GetTextValue(gameObject.name);
            } else {
                string txt = Localize.Instance.GetTextValue(gameObject.name);
                // Only the first space is replaced, and a leading space at index 0 is not, so
                // "BEST SCORE" becomes "BEST" and "SCORE" on two lines.
                if (txt.IndexOf(" ") > 0) {
                    txt = ReplaceSpace(txt, txt.IndexOf(" "), 1, "\n");
                }

                gameObject.GetComponent<TextMesh>().text = txt;
            }
        }
    }

    static string ReplaceSpace(string str, int index, int length, string replace)
    {
        return str.Remove(index, System.Math.Min(length, str.Length - index)).Insert(index, replace);
    }
}
