/*
 * Spawns an optional particle effect at this object's spot, then grows the object from zero to
 * toScale. Once that tween completes, it loops the object back and forth toward pingpongScale.
 */
using UnityEngine;
public class AutoScalePingpongController : MonoBehaviour
{
    public GameObject particleEffectPrefab;
    public Vector3 toScale = Vector3.one * 0.9f;
    public float toDuration = 0.5f;

    public Vector3 pingpongScale = Vector3.one;
    public float pingpongDuration = 1.0f;

    void Start()
    {
        if (particleEffectPrefab != null)
        {
            GameObject pParticle = Instantiate(particleEffectPrefab);
            pParticle.layer = gameObject.layer;
            pParticle.transform.localScale = Vector3.one;
            pParticle.transform.position = gameObject.transform.position;
            // The effect is parented last, after its world position is set, so it keeps that spot
            // under the same parent as this object.
            pParticle.transform.SetParent(gameObject.transform.parent);
        }

        transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, toScale, toDuration).setEase(LeanTweenType.easeOutBack).setOnComplete(PingpongAnim);

        
    }

    private void PingpongAnim()
    {
       LeanTween.scale(gameObject, pingpongScale, pingpongDuration).setLoopPingPong();
    }
}
