using UnityEngine;

/// <summary>
/// Each spin sets a speed that decays to below zero, so the wheel eases to a stop before the next
/// spin.
/// </summary>
public class RotateFortuneWheel : MonoBehaviour {
	private float rotationSpeed;

	// Use this for initialization
	void Start () {
		Invoke ("RandomRotate",Random.Range (2, 5));
	}
	
	private void RandomRotate () {
		rotationSpeed = Random.Range (20, 25);
		Invoke ("RandomRotate",Random.Range (5, 8));
	}

	// Update is called once per frame
	void Update () {
		// Negative speed is skipped rather than applied, so the wheel never turns backwards as the
		// value keeps falling.
		if (rotationSpeed >= 0) {
			transform.Rotate (0f, 0f, -rotationSpeed);
		}
		rotationSpeed -= Time.deltaTime * Random.Range (10, 12);
	}
}
