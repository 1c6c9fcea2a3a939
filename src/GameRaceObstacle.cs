/*
 * Puts obstacles that are not Candy, Finish or None on the Obstacle layer, which the AI racer's
 * line checks look for. Any Player-tagged contact is reported through the shared static
 * onTriggerPuppy with this obstacle's id and object.
 */
using UnityEngine;
using System;

public class GameRaceObstacle : MonoBehaviour
{
    public static Action<GameObstacleId, GameObject> onTriggerPuppy;
    public GameObstacleId mObstacleId;

    void Start()
    {
        if (mObstacleId != GameObstacleId.Candy &&
            mObstacleId != GameObstacleId.Finish &&
            mObstacleId != GameObstacleId.None)
        { 
            gameObject.layer = LayerMask.NameToLayer("Obstacle");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.LogWarning("GameRaceObstacle --> OnTriggerEnter --> collider tag is: " + other.tag + "-----" + mObstacleId);
        if (other.tag != "Player")
        {
            return;
        }
        
        if (onTriggerPuppy != null)
        {
            onTriggerPuppy(mObstacleId, gameObject);
        }
    }
}
