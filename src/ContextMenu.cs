using UnityEngine;

/// <summary>
/// The top bar. rubyInfo is the currency counter; its Animator is triggered when there is not
/// enough currency.
/// </summary>
public class ContextMenu : MonoBehaviour {

    public static ContextMenu Instance;

    public GameObject rubyInfo;

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }
    }
}
