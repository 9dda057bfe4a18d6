using UnityEngine;

/// <summary>
/// The purchase scene's manager: keeps which item of each TYPE is chosen.
/// </summary>
public class PurchaseManager : MonoBehaviour {

    public static PurchaseManager Instance;

    public ItemInfo[] items;

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }
    }

    /// <summary>
    /// Shows the saved choice of each TYPE; a TYPE with nothing saved keeps the scene's selection.
    /// </summary>
    void Start() {
        foreach (ItemInfo item in items) {
            string chosen = PlayerPrefs.GetString(item.type.ToString());
            if (chosen != "") {
                item.selectImage.SetActive(item.storeID == chosen);
            }
        }
    }

    /// <summary>
    /// Makes an unlocked item the chosen one of its TYPE and keeps its storeID under the TYPE's
    /// name. A locked item (its locker showing) is not chosen.
    /// </summary>
    public void Select(ItemInfo item) {
        if (item.locker.activeSelf) {
            return;
        }
        foreach (ItemInfo other in items) {
            if (other.type == item.type) {
                other.selectImage.SetActive(other == item);
            }
        }
        PlayerPrefs.SetString(item.type.ToString(), item.storeID);
    }
}
