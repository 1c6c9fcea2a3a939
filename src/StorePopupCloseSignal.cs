/// <summary>
/// Signal with no payload, dispatched to listeners when raised.
/// </summary>
public class StorePopupCloseSignal : strange.extensions.signal.impl.Signal
{
}
