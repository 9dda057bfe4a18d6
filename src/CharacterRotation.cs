/*
 * Spins the assigned transform about its own up axis at 100 degrees per second each frame, and
 * exposes the first instance to wake through a static field.
 */
using UnityEngine;

public class CharacterRotation : MonoBehaviour {
    /* ========================= STATIC ============================ */
    public static CharacterRotation Instance;

    /* ========================= PUBLIC ============================ */

    public Transform characterTransform;

    void Awake () {
        // Later instances leave Instance unchanged but still spin their own transform.
        if (Instance == null) {
            Instance = this;
        }
	}
	
	void Update () {
        if (characterTransform != null)
            characterTransform.Rotate(Vector3.up * 100f * Time.deltaTime, Space.Self);
	}
}
