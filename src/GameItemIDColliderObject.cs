using UnityEngine;

/// <summary>
/// Names the game item a collider stands for; the drag tools look for it under their tip.
/// </summary>
public class GameItemIDColliderObject : MonoBehaviour
{
    public GameItemID m_GameItemID;
}
