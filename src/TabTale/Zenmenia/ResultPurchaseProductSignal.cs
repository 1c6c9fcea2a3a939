/*
 * Signal carrying a product id and the purchased count, which the purchase command sends as 0 or
 * 1.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class ResultPurchaseProductSignal:Signal<GameProductId, int>
	{
	}
}
