// 麦克风输入
 
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Records from the default microphone, waits for a voice, captures samples until a stop is
/// signalled, then plays them back louder and at a higher pitch. Play starts startMicRecord, which
/// opens a looping clip and hands off to getMicData. That polling waits until IsCanRecord is set
/// true, stores the peak of each new block in maxLevel and starts capture once the peak passes
/// voiceDetectLevel. When a false status from BedRoomData sets stopRecord, it calls
/// replayRecoredData. The four Action fields report the start and end of capture and of playback.
/// </summary>
public class MicrophoneController : MonoBehaviour 
{
    public Action MicrophoneStartRecord      = () => {};
    public Action MicrophoneEndRecord        = () => {};
                                                     
    public Action MicrophoneStartSpeak       = () => {};
    public Action MicrophoneEndSpeak         = () => {};

	[HideInInspector]
	public float MaxRecordTime = 20;
	/// <summary>
	/// MicrophoneStartRecord is raised only if capture begins after relexTime seconds, counted down
	/// in Update from the call to startMicRecord.
	/// </summary>
	public float relexTime = 0.5f;
	private float relexTimeData = 0;
	private bool relexed = true;

    private bool ReachMaxRecordTime;

    private AudioClip microphoneClip;

    private LinkedList<float> recordData = new LinkedList<float>();

    /// <summary>
    /// Gain applied to each sample before replay: a sample of 0.05 plays as 0.5.
    /// </summary>
    private static float SoundZoom = 10f;

    private float voiceDetectLevel = 0.15f;

    private const int SamplingRate = 44100;
    private const float WaitTime = 0.7f;

    private int lastReadPosition;
    /// <summary>
    /// Static, so every instance shares it and MaxLevel reports the last block measured by any of
    /// them.
    /// </summary>
    private static float maxLevel;
    private bool isRecordingMic;

    float clipPlayTime;

	private bool mMicrophoneRecording = false;
	private bool mMicrophoneSpeaking = false;
   
    float mStartRecordTime;
	bool mIsCanRecord;

	bool mHasAuthorizationMicrophone = true;
	bool mAuthorizationMicrophoneing;

	public bool HasAuthorizationMicrophone 
	{
		get 
		{
			return mHasAuthorizationMicrophone;
		}
	}

	public bool AuthorizationMicrophoneing 
	{
		get{
			return mAuthorizationMicrophoneing;
		}
	}

	public void UserAuthorizationMicrophone()
	{
		mAuthorizationMicrophoneing = false;
		mHasAuthorizationMicrophone = true;
	}

	private void hasUserAuthorizationMicrophoneEvent()
	{
		mAuthorizationMicrophoneing = false;
		mHasAuthorizationMicrophone = true;
	}

	private void notHasUserAuthorizationMicrophoneEvent()
	{
		mAuthorizationMicrophoneing = false;
		mHasAuthorizationMicrophone = false;
	}


	bool stopRecord = false;
	float mStartWaitTime = 0;
	bool mIsWaiting = false;

	private void OnEnable() {
		BedRoomData.Instance.bedRoomBookRecordSoundStatus.AddListener (onBedRoomBookRecordSoundStatusHandler);
	}

	private void OnDisable() {
		BedRoomData.Instance.bedRoomBookRecordSoundStatus.RemoveListener (onBedRoomBookRecordSoundStatusHandler);
	}

	/// <summary>
	/// Only a false status requests a stop; true, which getMicData dispatches itself when a voice
	/// starts, is ignored here.
	/// </summary>
	private void onBedRoomBookRecordSoundStatusHandler(bool b) {
		if (!b) {
			stopRecord = true;
		}
	}

	private void Start () {
		mStartWaitTime = Time.time;
	}

	public void Play()
    {
		stopRecord = false;
		StartCoroutine("startMicRecord");
    }

	public bool IsCanRecord
	{
		set
		{
			mIsCanRecord = value;
		}
	}

    public static float MaxLevel
    {
        get { return maxLevel; }
    }

    IEnumerator startMicRecord()
    {
		// With no microphone the coroutine ends and nothing is recorded.
		if (Microphone.devices.Length == 0) 
		{
		   yield break;
		}

        if (microphoneClip != null)
        {
            Destroy(microphoneClip);
            microphoneClip = null;
        }

        recordData.Clear();
        isRecordingMic = false;
		mIsWaiting = false;
		relexed = false;
		relexTimeData = relexTime;
        // Loops a buffer of MaxRecordTime plus 5 seconds: with 20 that is 25 s, or 1,102,500
        // samples at 44100 Hz.
        microphoneClip = Microphone.Start(null, true, (int)MaxRecordTime+5, SamplingRate);

        // Waits until the device has produced samples before polling begins.
        while (Microphone.GetPosition(null) <= 0)
            yield return new WaitForEndOfFrame();

        StartCoroutine(getMicData());
    }

	IEnumerator getMicData () {
		while (!mIsCanRecord) {
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(0.01f);
		// Reading ended before a voice was heard: there is nothing to replay, so the microphone
		// is let go and the polling ends.
		if (stopRecord && !isRecordingMic)
		{
			Microphone.End(null);
			mIsCanRecord = false;
			stopRecord = false;
			yield break;
		}
		int currentPosition = Microphone.GetPosition(null);
		// Only the span since the last read is taken, minus one sample; when the looping clip
		// wraps and the position drops below the last read, sz is not above 1, so nothing is read
		// and only the position moves on.
		int sz = (currentPosition - lastReadPosition);

		if(sz > 1)
		{
			float[] d = new float[sz-1];
			microphoneClip.GetData(d, lastReadPosition);
			
			float maxValue = 0;
			foreach(float s in d)
			{
				// Keeps the largest absolute sample, so maxLevel is the block's peak amplitude
				// between 0 and 1.
				maxValue = (maxValue > Mathf.Abs(s))?maxValue:Mathf.Abs(s);
			}
			maxLevel = maxValue;
			
			if(isRecordingMic)
			{
				if(stopRecord) {
					ReachMaxRecordTime = false;
					
					mMicrophoneRecording = false;
					MicrophoneEndRecord();
					
					mIsCanRecord = false;
					yield return new WaitForSeconds(0.2f);
					stopRecord = false;
					
					replayRecoredData();
					
					yield break;
				}

				// mIsWaiting and mStartWaitTime mark the start of silence; the recording itself
				// only stops through stopRecord.
				if (maxLevel < voiceDetectLevel && !mIsWaiting) {
					mStartWaitTime = Time.time;
					mIsWaiting = true;
				} else if (maxLevel >= voiceDetectLevel && mIsWaiting) {
					mIsWaiting = false;
				}

				if (!mMicrophoneRecording)
				{
					mStartRecordTime = Time.time;
					ReachMaxRecordTime = false;
					mMicrophoneRecording = true;
				}

				foreach(float d1 in d)
				{
					recordData.AddLast(d1);
				}
			}
			else
			{
				// Before capture starts, blocks at or under the threshold are measured but not
				// stored.
				if (maxLevel > voiceDetectLevel)
				{ 
					BedRoomData.Instance.bedRoomBookRecordSoundStatus.Dispatch(true);// 当触发了录制行为 标记为正在录制行为
					isRecordingMic = true;
					// Clearing first makes the stored audio begin with the block that set off
					// capture.
					recordData.Clear();
					if (relexed)
					{
						MicrophoneStartRecord();
					}

					foreach(float d1 in d)
					{
						recordData.AddLast(d1);
					}
				}
			}
		}
		
		lastReadPosition = currentPosition;
		// Starts a new coroutine to poll again instead of looping, ending after the replay or after
		// a stop that came before any voice.
		StartCoroutine(getMicData());
    }

    public void replayRecoredData()
    {
		if (!mMicrophoneSpeaking)
		{
			MicrophoneStartSpeak();
			mMicrophoneSpeaking = true;
		}

        Microphone.End(null);
        
        float[] s = new float[recordData.Count];
        int i = 0;
        foreach (float i2 in recordData)
        {
            s[i] = i2 * SoundZoom;
            ++i;
        }

        if (replayClip != null)
        {
            Destroy(replayClip);
            replayClip = null;
        }
        
        replayClip = AudioClip.Create("tom", s.Length, 1, SamplingRate, false, false);
        
        replayClip.SetData(s, 0);
        
        AudioSource audioSource = GetComponent<AudioSource>();
        audioSource.clip = replayClip;
        audioSource.Play();
		audioSource.loop = false;
		audioSource.pitch = 1.4f;
		audioSource.volume = 1.0f;
        // Playback length in seconds at the raised pitch: 88,200 samples give 88200 / (44100 ×
        // 1.4) ≈ 1.43 s.
        clipPlayTime = (s.Length / (SamplingRate * audioSource.pitch));

        BedRoomData.Instance.recordClipPlayTime = clipPlayTime;

		StartCoroutine("waitToRestartMic");
    }

 
    IEnumerator waitToRestartMic () {
		// Waits for playback plus 0.2 s before dropping the clip and reporting the end of
		// speaking.
		yield return new WaitForSeconds(clipPlayTime + 0.2f);
		
		GetComponent<AudioSource>().clip = null;
		mMicrophoneSpeaking = false;
		MicrophoneEndSpeak();

		if (replayClip != null) 
		{
			Destroy(replayClip);
			replayClip = null;
		}
    }

	private AudioClip replayClip;

	void Update () {
		// Counts relexTime down to zero after each start; once it runs out, relexed stays true
		// until the next startMicRecord.
		if (relexTimeData > 0 && !relexed) {
			relexTimeData -= Time.deltaTime;
		} else {
			relexed = true;
        }
	}

	void OnDestroy()
	{
		if(replayClip != null) 
		{
			Destroy(replayClip);
			replayClip = null;
		}
        
		if(microphoneClip != null) 
		{
			Microphone.End(null);
			Destroy(microphoneClip);
			microphoneClip = null;
		}
        
        recordData.Clear();
	}
}
