/*
 * Starts the TestBuy store setup and draws IMGUI buttons that show its status; pressing the price
 * button starts the purchase.
 */
using UnityEngine;

public class TestBuyNormalClass : MonoBehaviour {

	// Use this for initialization
	void Start () {
		TestBuy.StartTest();
	}
	
	void OnGUI () {

		if (TestBuy.controller == null) {
			// This button only shows a notice; its click result is not used.
			GUI.Button (new Rect (0, 100*4, 400, 300), "Controller is NULL");
		}
		// The && means a click does nothing until the controller is set.
		if (GUI.Button (new Rect (0, 100*0, 400, 300), TestBuy.priceString) && TestBuy.controller != null) {

			TestBuy.controller.InitiatePurchase(TestBuy.fullversionId);
		}

	}
}
