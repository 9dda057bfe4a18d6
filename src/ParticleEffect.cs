using UnityEngine;

public class ParticleEffect : MonoBehaviour
{
    private ParticleSystem ps;
    void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        // Deactivating instead of destroying lets ObjectPool reuse the effect.
        if (ps.isStopped)
        {
            gameObject.SetActive(false);
        }
    }
}
