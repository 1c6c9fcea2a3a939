/*
 * A button that steps through a three-state flag stored in GameRecordStateModel, labelled God,
 * Reset and Restart. In state 0, a tap grants the FullVersion bundle unless it is already owned,
 * moves to state 1 and dispatches the refresh signals. In state 1, it deletes the game database
 * file under persistentDataPath, moves to state 2 and expands maskObj. Registration places the
 * button at a fixed local position, shows the label for the stored state, and sets the object
 * active from debugMode, which is false here.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.IO;

namespace TabTale.Zenmenia{
	public class GameBuyGodResetButtonView : GameView, IPointerClickHandler
	{
		[Inject]
		public InventoryStateModel inventoryModel {get;set;}
		[Inject]
		public GameRecordStateModel recordModel{ get; set;}
		[Inject]
		public GameData gameData {get;set;}
		[Inject]
		public IAPConfigModel iapConfigModel { get; set;}
		[Inject]
		public SoundManager soundManager { get; set;}
		[Inject]
		public RequestUpdatePriceSignal requestUpdatePriceSignal{ get ; set ;}
		[Inject]
		public RequestRefreshButtonRvSignal refreshRvSignal { get; set;}

		private bool debugMode = false;

		Text flagText;
		public GameObject maskObj = null;

		protected override void OnRegister() {
			base.OnRegister();
			this.transform.localPosition = new Vector3 (-400, 300, 0);

			flagText = this.GetComponentInChildren<Text> ();

			this.SetText ();

			this.gameObject.SetActive (debugMode);
		}

		protected override void OnUnRegister() {

			base.OnUnRegister();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main);

			Debug.LogWarning ("XXXXXX " + recordModel.IsGodOrReset);

			// State 2, and any other value, falls through with no action.
			switch (recordModel.IsGodOrReset) {
			case 0: // God -> Reset
				var fullId = gameData.GetProductBundleIdentifier (TabTale.Zenmenia.GameProductId.FullVersion);
				if (inventoryModel.HasItem (fullId)) {
					return;
				}

				flagText.text = "Reset";
				recordModel.IsGodOrReset = 1;

				inventoryModel.SetQuantity (fullId, 1);

				requestUpdatePriceSignal.Dispatch ();

				refreshRvSignal.Dispatch ();
				break;
			case 1: // Reset -> Gamestart
				string file = Application.persistentDataPath + "/DB/game.db";
				Debug.LogError (file);
				// Deletion is skipped when the file is absent, and no error is raised.
				if (File.Exists (file))
					File.Delete (file);
				flagText.text = "Restart";
				recordModel.IsGodOrReset = 2;

				if (maskObj != null)
					maskObj.transform.localScale = Vector3.one;
				break;
			}
		}

		

		private void SetText()
		{
			switch (recordModel.IsGodOrReset) {
			case 0: // God
				flagText.text = "God";
				break;
			case 1: // Reset
				flagText.text = "Reset";
				break;
			case 2: // gamestart
				flagText.text = "Restart";
				break;
			}
		}
	}
}
