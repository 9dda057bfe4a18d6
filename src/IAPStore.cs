using UnityEngine;

/// <summary>
/// In-game currency balances kept in PlayerPrefs, the key being the currency id (e.g. "vc").
/// </summary>
public static class IAPStore {

    public static int GetBalance(string id) {
        return PlayerPrefs.GetInt(id);
    }

    public static void Give(string id, int amount) {
        PlayerPrefs.SetInt(id, GetBalance(id) + amount);
    }

    /// <summary>
    /// Callers check the balance first; Take does not.
    /// </summary>
    public static void Take(string id, int amount) {
        PlayerPrefs.SetInt(id, GetBalance(id) - amount);
    }
}
