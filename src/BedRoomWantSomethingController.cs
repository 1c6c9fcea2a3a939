/*
 * Shows the want bubble for a BedRoomWantSomething. A tool want picks a random variant sprite, an
 * idle want picks a random tool icon, and null hides the bubble. A bottle want dispatches
 * showWantMilk 2 seconds after the bubble finishes showing. Hiding also clears the shared
 * BedRoomData want.
 */
using System;
using UnityEngine;
using System.Collections;

public class BedRoomWantSomethingController : WantSomethingController
{
	private BedRoomWantSomething want;

	/// <summary>
	/// Range(1,5) yields 1 to 4, giving for example "nipple_03"; the variant is picked here at
	/// random each call.
	/// </summary>
	public void setCurrentWant (BedRoomWantSomething _want){
		want = _want;
		if (want != null) {
			switch (want.type) {
			case BedRoomToolType.Pacifier:
				updateWant("bedroomItems/nipple/nipple_0"+UnityEngine.Random.Range(1,5));
				break;
			case BedRoomToolType.BabyBear:
				updateWant("bedroomItems/bear/teddy_bear_0"+UnityEngine.Random.Range(1,5));
				break;
			case BedRoomToolType.FeedingBottle:
				updateWant("kitchen_milk_powder_00"+UnityEngine.Random.Range(1,5));
				break;
			case BedRoomToolType.None:
				randomWant();
				break;
			default:
				break;
			}
		}else{
			popHide ();
		}
	}


	/// <summary>
	/// Picks one of five icons from k in 0 to 4.
	/// </summary>
	private void randomWant(){
		var k = UnityEngine.Random.Range (0, 5);
		switch (k) {
		case 0:
			updateWant("icon_bedroom_nipple");
			break;
		case 1:
			updateWant("icon_bedroom_radio_001");
			break;
		case 2:
			updateWant("icon_bedroom_teddy_bear");
			break;
		case 3:
			updateWant("icon_bedroom_book_001");
			break;
			case 4:
			updateWant("icon_bottle");
			break;
		}
	}


	/// <summary>
	/// A bottle want opens the milk popup 2 s after the bubble finishes showing.
	/// </summary>
	protected override void onShowOnCompleteHandler(){
		base.onShowOnCompleteHandler();
		if (want != null && want.type == BedRoomToolType.FeedingBottle) {
			StartCoroutine(showWantMilkLater());
		}
	}

	IEnumerator showWantMilkLater(){
		yield return new WaitForSeconds(2);
		BedRoomData.Instance.showWantMilk.Dispatch ();
	}


	/// <summary>
	/// Clearing the shared want after hiding lets BedRoomTools' idle timer and refusal handlers
	/// create a new one.
	/// </summary>
	public override void popHide ()
	{
		base.popHide ();

		BedRoomData.Instance.currentWant = null;
	}
}
