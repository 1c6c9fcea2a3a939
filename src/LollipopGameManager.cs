/*
 * Sets up the lollipop game on register. It picks one checkpoint path at random, or the first path
 * until the first tip is learned, and hides the other paths at zero scale. It then publishes the
 * chosen path's children as gameData.lollipopPathPoints and spawns a hidden lollipop model for the
 * drag view. When the scene ends it closes its own modal.
 */
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;
using System.Collections.Generic;
using System.Linq;

public class LollipopGameManager : GameView
{	
	public GameObject lollipopModelPrefab;
	public List<Transform> allPointParents;
	private Transform curPointParent;
	public int targetIndex;

	[Inject]
	public GameData gameData {get;set;}
	[Inject]
	public GameRecordStateModel recordStateModel {get;set;}

	protected override void OnRegister()
	{
		base.OnRegister();
		gameData.endSceneSignal.AddListener (ProcessEndSceneEvent);
		if (allPointParents.Count < 1) {
			return;
		}
		// The integer Random.Range excludes its maximum, so the index runs from 0 to Count-1.
		int pRandom = Random.Range (0, allPointParents.Count);
		if (!recordStateModel.HasStringKey ("Lollipop_DragTip_1")) {
			pRandom = 0;
		}
		curPointParent = allPointParents [pRandom];

		for (int i = 0; i < allPointParents.Count; i++) {
			allPointParents [i].localScale = Vector3.zero;
		}
		curPointParent.localScale = Vector3.one;

		gameData.lollipopPathPoints = curPointParent.GetComponentsInChildren<Transform>().ToList();
		// GetComponentsInChildren includes curPointParent itself, listed first. Removing index 0
		// leaves only the checkpoints.
		gameData.lollipopPathPoints.RemoveAt (0);
		if (lollipopModelPrefab == null) {
			return;
		}
		gameData.lollipopModel = Instantiate (lollipopModelPrefab);
		// The model stays at zero scale until LollipopDragUIView.Start sets it to one.
		gameData.lollipopModel.transform.localScale = Vector3.zero;
	}

	protected override void OnUnRegister()
	{
		gameData.endSceneSignal.RemoveListener (ProcessEndSceneEvent);
		base.OnUnRegister();
	}

	private void ProcessEndSceneEvent(GameSceneID pSceneId) {
		// The listener is removed first so the modal is closed only once.
		gameData.endSceneSignal.RemoveListener (ProcessEndSceneEvent);
		GetComponent<AppModalView> ().Close ();
	}
}
