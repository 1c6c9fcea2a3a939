/*
 * Plays the echometer readout popup. One frame after registering, it puts the panel at hidePos and
 * tweens it to movePoint. It then runs three heartbeats, each popping the heart from 1 to 1.5
 * scale while the wave fill climbs from 0 to 1. Afterwards it tweens the panel back and closes its
 * modal. An end-scene signal closes the modal immediately; that listener is added in OnRegister
 * and removed in OnUnRegister.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Plugins.Ads;
using TabTale.Zenmenia;


public class ClinicEchometerPopupView : GameView {
	
	[SerializeField]
	GameObject moveParent;
	[SerializeField]
	UnityEngine.UI.Image fillWaveImage;
	[SerializeField]
	GameObject heartImage;
	[SerializeField]
	GameObject movePoint;

	Vector3 hidePos = new Vector3(-150, -160, 0);
	Vector3 showPos = new Vector3(400, -160, 0);

	#region implemented abstract members of GameView
		
	[Inject]
	public SoundManager soundManager { get; set;}

	[Inject]
	public GameData gameData { get; set;}

	protected override void OnRegister ()
	{
		base.OnRegister ();
		gameData.endSceneSignal.AddListener (ProcessEndSceneEvent);

		StartCoroutine (StartUiEffect ());
	}

	protected override void OnUnRegister ()
	{
		gameData.endSceneSignal.RemoveListener (ProcessEndSceneEvent);
		base.OnUnRegister ();
	}

	#endregion

	IEnumerator StartUiEffect(){
		
		yield return new WaitForEndOfFrame ();
		moveParent.transform.localPosition = hidePos;
		fillWaveImage.fillAmount = 0;

		float tweenTime = 0.3f;
		LeanTween.move(moveParent, movePoint.transform.position, tweenTime).setEase(LeanTweenType.easeOutBack);

		yield return new WaitForSeconds (tweenTime);

		// Speed and pulse time are drawn once and shared by all three beats. With fillSpeed 1 a
		// beat's fill takes about one second, and the 0.9 to 1.3 range gives roughly 1.11 to 0.77
		// seconds.
		float fillSpeed = UnityEngine.Random.Range (0.9f,1.3f);
		float heartTweenTime = UnityEngine.Random.Range (0.7f, 1.1f);

		for (int i = 0; i < 3; i++) {
			heartImage.transform.localScale = Vector3.one;
			LeanTween.scale (heartImage, Vector3.one * 1.5f, heartTweenTime).setEase (LeanTweenType.easeOutBack);

			soundManager.PlaySound (CustomSoundMapping.Map.ClinicHeartBeating, SoundLayer.Main, false);

			fillWaveImage.fillAmount = 0;
			// The fill restarts at zero each beat and rises by frame time times fillSpeed.
			while (fillWaveImage.fillAmount < 1) {
				fillWaveImage.fillAmount += Time.deltaTime * fillSpeed;
				// Clamping lands the fill exactly on 1, which ends the while loop.
				fillWaveImage.fillAmount = Mathf.Clamp (fillWaveImage.fillAmount, 0f, 1f);
				yield return new WaitForEndOfFrame ();
			}
		}

		// moveLocal back to hidePos mirrors the world-space move in, then the popup waits out the
		// tween before closing.
		LeanTween.moveLocal(moveParent, hidePos, tweenTime).setEase(LeanTweenType.easeInBack);
		yield return new WaitForSeconds (tweenTime);

		this.GetComponent<AppModalView> ().Close ();
		Resources.UnloadUnusedAssets ();
	}

	private void ProcessEndSceneEvent (GameSceneID pId){
		this.GetComponent<AppModalView> ().Close ();
		Resources.UnloadUnusedAssets ();
	}
}
