using UnityEngine;
using System.Collections;
using strange.extensions.mediation.impl;
using TabTale;
using TabTale.Zenmenia;
using TabTale.Plugins.IAP;
using SoomlaGoogleV4;


/// <summary>
/// Book reading button that turns on the microphone while reading and stops it when reading ends.
/// </summary>
public class BedRoomreadBookDragButton : BedRoomDragButton
{
	[Inject]
	public IModalityManager modalityManager{get; set;}
	private MicrophoneController mMicrophoneCtrl;

	protected override void OnEnable ()
	{
		base.OnEnable ();
		BedRoomData.Instance.bedRoomReadBookState.AddListener (onReadBookStateHandler);
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();
		BedRoomData.Instance.bedRoomReadBookState.RemoveListener (onReadBookStateHandler);
		// InitMicrophone is started by name, so stopping it by name ends it.
		StopCoroutine ("InitMicrophone");
	}

	private void onReadBookStateHandler (bool b)
	{
		if (b) {
			startMicrophone ();

			BedRoomData.Instance.bedroomStopSoundLayer.Dispatch (SoundLayer.Main);
			soundManager.StopSoundLayer (SoundLayer.Music);

			BedRoomData.Instance.inBookPlayBgMusic = false;
		} else {
			stopMicrophone ();
		}
	}

	private void startMicrophone(){
		StartCoroutine ("InitMicrophone");
	}

	private void stopMicrophone(){
		StopCoroutine ("InitMicrophone");
	}
	private bool hasInit;
	/// <summary>
	/// Waits for the controller's authorization, asks for record audio once per session or while
	/// no grant is held, then waits for both grants before wiring callbacks and recording.
	/// </summary>
	IEnumerator InitMicrophone ()
	{
		mMicrophoneCtrl = GetComponent<MicrophoneController> ();
		mMicrophoneCtrl.UserAuthorizationMicrophone ();
		while (mMicrophoneCtrl.AuthorizationMicrophoneing) {
			yield return new WaitForEndOfFrame ();
		}

		if (!BedRoomData.Instance.androidHasKnowSingPrompt || !androidHasAuthorizationMicrophone) {
			androidHasAuthorizationMicrophone = false;
			StartCoroutine (pluginManager.RequestPermission (GamePluginManager.PERMISSION_RECORD_AUDIO, GameLocalization.Get ("txt_permission_rationale_use_record_audio"), (bool passed) => {
				BedRoomData.Instance.androidHasKnowSingPrompt = true;
				androidHasAuthorizationMicrophone = passed;
			}));
		}

		// The request is made again while this button holds no grant, even when the prompt was
		// already shown this session; this loop waits for its answer.
		while (!androidHasAuthorizationMicrophone) {
			yield return new WaitForEndOfFrame ();
		}

		while (!mMicrophoneCtrl.HasAuthorizationMicrophone) {
			yield return new WaitForEndOfFrame ();
		}
		mMicrophoneCtrl.MicrophoneStartRecord = HandleMicrophoneStartRecord;
		mMicrophoneCtrl.MicrophoneEndRecord = HandleMicrophoneEndRecord;
		mMicrophoneCtrl.MicrophoneStartSpeak = HandleMicrophoneStartSpeak;
		mMicrophoneCtrl.MicrophoneEndSpeak = HandleMicrophoneEndSpeak;

		mMicrophoneCtrl.IsCanRecord = true; 
		mMicrophoneCtrl.Play ();
	}
		

	void HandleMicrophoneStartRecord ()
	{
	}

	void HandleMicrophoneEndRecord ()
	{
	}

	void HandleMicrophoneStartSpeak ()
	{
	}

	void HandleMicrophoneEndSpeak ()
	{
		StartCoroutine (EndSpeak ());
	}

	/// <summary>
	/// Recording is turned off a frame after speech ends, letting the end callback finish first.
	/// </summary>
	IEnumerator EndSpeak ()
    {
		yield return new WaitForEndOfFrame();
		mMicrophoneCtrl.IsCanRecord = false;
	}

	bool androidHasAuthorizationMicrophone = false;
}
