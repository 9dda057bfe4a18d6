using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An object kept by ObjectPool2, shown through its image.
/// </summary>
public class PoolObject : MonoBehaviour {

    public Image image;

    public void SetActive(bool value) {
        gameObject.SetActive(value);
    }
}
