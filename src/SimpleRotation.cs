using UnityEngine;

public class SimpleRotation : MonoBehaviour
{
    public float rotationSpeed = 20.0f;

    // Update is called once per frame
    void Update()
    {
        // Turns about the local Z axis at rotationSpeed degrees per second, independent of frame
        // rate.
        gameObject.transform.Rotate(Vector3.forward * rotationSpeed * Time.deltaTime);
    }
}
