/*
 * Holds a shop item's data and scene references. Select hands this component to
 * PurchaseManager.Instance.Select, and nothing in this class reads the other fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemInfo : MonoBehaviour {
    /* ========================= PUBLIC ============================ */
    public TYPE type;

    public string storeID;

    public GameObject character;
    public GameObject locker;
    public GameObject selectImage;

    public Image itemImage;

    public Mesh mesh;
    public Color woodColor;

    /* ========================= BODY ============================= */
  
    public void Select() {
        PurchaseManager.Instance.Select(this);
    }
}
