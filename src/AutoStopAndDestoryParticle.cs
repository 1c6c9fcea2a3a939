/*
 * Plays every child particle system on start, stops them after delayStopTime and destroys the
 * object delayDestoryTime later, which is five seconds in all with the defaults.
 */
using UnityEngine;

public class AutoStopAndDestoryParticle : MonoBehaviour
{
    private ParticleSystem[] allChildParticles;

    public float delayStopTime = 3.0f;
    public float delayDestoryTime = 2.0f;

    void Start()
    {
        allChildParticles = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < allChildParticles.Length; i++)
        {
            allChildParticles[i].Play();
        }

        // Invoke finds methods by name, so renaming StopParticle or DestorySelf breaks the chain.
        Invoke("StopParticle", delayStopTime);
    }

    void StopParticle()
    {
        for (int i = 0; i < allChildParticles.Length; i++)
        {
            allChildParticles[i].Stop();
        }

        Invoke("DestorySelf", delayDestoryTime);
    }

    private void DestorySelf()
    {
        Destroy(gameObject);
    }
}
