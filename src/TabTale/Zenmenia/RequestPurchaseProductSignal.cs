/*
 * Signal carrying the GameProductId of a product to be purchased.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class RequestPurchaseProductSignal:Signal<GameProductId>
	{
	}
}
