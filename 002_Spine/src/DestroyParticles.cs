/*
 * Destroys its object once the attached ParticleSystem's duration has elapsed.
 */
using UnityEngine;

public class DestroyParticles : MonoBehaviour
{
    void Start()
    {
        Destroy(this.gameObject, this.GetComponent<ParticleSystem>().duration);
    }
}
