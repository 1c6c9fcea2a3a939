/*
 * Destroys its object lifeTime seconds after registering, or on the next frame after a level-load
 * signal arrives. It also stops an attached AudioSource when the Main sound layer is muted.
 */
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;

public class AutoDestroySelfTool : GameView
{
    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public GameLoadLevelSignal loadLevelSignal { get; set; }

    private float timeRecord;
    public float lifeTime = 1.0f;

    protected override void OnRegister()
    {
        base.OnRegister();

        loadLevelSignal.AddListener(ProcessLoadLevelEvent);

        // This is a deadline in game time: with lifeTime 1 and registration at 10 s, Update
        // destroys the object from 11 s on.
        timeRecord = Time.time + lifeTime;

        if(GetComponent<AudioSource>() == null)
        {
            return;
        }

        // The effect's sound follows the Main layer's mute.
        if (soundManager.IsLayerMuted(SoundLayer.Main))
        {
            GetComponent<AudioSource>().Stop();
        }
    }

    protected override void OnUnRegister()
    {
        loadLevelSignal.RemoveListener(ProcessLoadLevelEvent);
        base.OnUnRegister();
    }

    void Update()
    {
        if(timeRecord > Time.time)
        {
            return;
        }

        Destroy(gameObject);
    }

    private void ProcessLoadLevelEvent(GameSceneID pId)
    {
        // Zero is always in the past, so the next Update destroys the object.
        timeRecord = 0;
        loadLevelSignal.RemoveListener(ProcessLoadLevelEvent);
    }
}
