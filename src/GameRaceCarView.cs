using UnityEngine;

/// <summary>
/// The race bicycle's effects: its speed lines stream while the rider boosts, and a sparkle plays
/// when a candy is picked up.
/// </summary>
public class GameRaceCarView : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem mCandyEffect;

    public void showEffects()
    {
        SetSpeedLines(true);
    }

    public void hideEffects()
    {
        SetSpeedLines(false);
    }

    public void playCandyEffect()
    {
        mCandyEffect.Play();
    }

    private void SetSpeedLines(bool pIsShow)
    {
        foreach (GameRaceSpeedLineController pSpeedLine in GetComponentsInChildren<GameRaceSpeedLineController>(true))
        {
            pSpeedLine.StartOrStopUvChange(pIsShow);
        }
    }
}
