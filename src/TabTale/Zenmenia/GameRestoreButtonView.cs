/*
 * A restore-purchases button: on tap it plays a click sound and, when online, dispatches
 * RequestRestoreSignal; otherwise it shows the no-connection popup. It subscribes to
 * PurchasesRestoredSignal on registration and unsubscribes on removal. A successful restore closes
 * the store popup outside the Map scene and dispatches RequestUpdatePriceSignal, so buy buttons
 * recheck ownership. When useScaleChange is set, pressing scales the button up and releasing
 * scales it back.
 */
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;
using Object = UnityEngine.Object;
using strange.extensions.mediation.impl;

namespace TabTale.Zenmenia 
{
	public class GameRestoreButtonView : GameView, IPointerClickHandler, IPointerDownHandler , IPointerUpHandler
	{ 
		// use this animation for main scene store
		public bool useScaleChange = true;
		public Vector3 onPressScale = Vector3.one * 1.1f;
		public Vector3 onReleaseScale = Vector3.one;

		[Inject]
		public RequestRestoreSignal requestRestoreSignal { get;set;}
		[Inject]
		public NetworkCheck networkCheck { get; set;}
		[Inject]
		public PurchasesRestoredSignal purchasesRestoredSignal { get;set;}
		[Inject]
		public SoundManager soundManager{ get ; set ;}
		[Inject]
		public StorePopupCloseSignal storePopupCloseSignal { get; set;}
		[Inject]
		public GameData gameData { get; set;}

		[Inject]
		public RequestUpdatePriceSignal requestUpdatePriceSignal{ get; set;}

		protected override void OnRegister() 
		{
			// Moves the button 2000 units down on every registration, before base.OnRegister runs.
			this.transform.localPosition -= Vector3.up * 2000;
			purchasesRestoredSignal.AddListener(OnPurchasesRestored);
			base.OnRegister();
		}
		protected override void OnUnRegister() 
		{
			purchasesRestoredSignal.RemoveListener(OnPurchasesRestored);
			base.OnUnRegister();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			OnClick();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (!this.useScaleChange)
				return;

			// need Animation
			this.transform.localScale = this.onPressScale;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (!this.useScaleChange)
				return;

			// need Animation
			this.transform.localScale = this.onReleaseScale;
		}

		public void OnClick()
		{
			soundManager.PlaySound(SoundMapping.Map.GeneralButtonClick, SoundLayer.Main);
		
			if(networkCheck.HasInternetConnection())
				requestRestoreSignal.Dispatch();
			else
				networkCheck.ShowNoConnectionPopup();
		}

		public void OnPurchasesRestored(bool success)
		{
			// A failed restore is ignored, with no message or refresh.
			if(success)
			{
				Debug.LogWarning("Restore Success");

				if (this.gameData.currentSceneId != GameSceneID.Map) 
					storePopupCloseSignal.Dispatch ();

				requestUpdatePriceSignal.Dispatch ();
			}
		}
	}
}
