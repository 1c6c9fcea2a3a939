// Stand-in for Unity IAP's PurchaseEventArgs and its result and failure enums.
namespace UnityEngine.Purchasing
{
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs() { }
    }

    public enum PurchaseProcessingResult
    {
        Complete,
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
    }

    public enum InitializationFailureReason
    {
    }
}
