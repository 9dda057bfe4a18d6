/*
 * Keeps the first instance alive across scene loads and destroys the GameObject of any later
 * duplicate.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
    private static DontDestroy self;

    private void Awake()
    {
        if (self == null)
        {
            self = this;
            DontDestroyOnLoad(this);
        }
        else if (self != this) Destroy(this.gameObject);
    }
}
