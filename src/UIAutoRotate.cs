using UnityEngine;

/// <summary>
/// Turns the rotate tip round its z axis; once told to stop after a duration, it stops that many
/// seconds later.
/// </summary>
public class UIAutoRotate : MonoBehaviour
{
    public float speed = 90f;
    public float duration = 2f;
    public bool stopAfterADuration;

    void Update()
    {
        transform.Rotate(0f, 0f, speed * Time.deltaTime);
        if (stopAfterADuration)
        {
            duration -= Time.deltaTime;
            if (duration <= 0f)
            {
                enabled = false;
            }
        }
    }
}
