/*
 * Stores booleans in PlayerPrefs as the ints 1 or 0.
 */
using UnityEngine;

public class PlayerPrefsX : MonoBehaviour
{

    public static void SetBool(string name, bool booleanValue)
    {
        PlayerPrefs.SetInt(name, booleanValue ? 1 : 0);
    }

    public static bool GetBool(string name)
    {
        // A missing key reads as 0, so this returns false; any stored value other than 1 also
        // reads as false.
        return PlayerPrefs.GetInt(name) == 1 ? true : false;
    }

    public static bool GetBool(string name, bool defaultValue)
    {
        if (PlayerPrefs.HasKey(name))
        {
            return GetBool(name);
        }
        else
        {
            return defaultValue;
        }
    }
}
