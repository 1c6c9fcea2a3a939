/*
 * A tap first dispatches the product's key from StoreData, then the purchase request; the answer
 * comes back as a separate result signal, heard only while the view is registered.
 */
namespace TabTale.Zenmenia
{
    using System;
    using UnityEngine.EventSystems;

    /// <summary>
    /// A product of the store: a tap asks to buy ProductID (RequestPurchaseProductSignal), and
    /// afterPurchased runs once that product has been bought.
    /// </summary>
    public class StoreItemButton : GameView, IPointerClickHandler
    {
        public GameProductId ProductID;
        public Action afterPurchased;

        [Inject]
        public RequestPurchaseProductSignal requestPurchaseSignal { get; set; }
        [Inject]
        public ResultPurchaseProductSignal resultPurchaseSignal { get; set; }
        [Inject]
        public ProducteItemClickSingle productItemClickSignal { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
            resultPurchaseSignal.AddListener(OnPurchaseResult);
        }

        protected override void OnUnRegister()
        {
            resultPurchaseSignal.RemoveListener(OnPurchaseResult);
            base.OnUnRegister();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            productItemClickSignal.Dispatch(StoreData.Instance.GetProductKey(ProductID));
            requestPurchaseSignal.Dispatch(ProductID);
        }

        private void OnPurchaseResult(GameProductId pProductId, int pPurchasedNum)
        {
            // Each button hears every purchase result, so this check keeps another product's
            // result from running this callback; a count of zero or less, or no callback set, does
            // nothing.
            if (pProductId == ProductID && pPurchasedNum > 0 && afterPurchased != null)
            {
                afterPurchased();
            }
        }
    }
}
