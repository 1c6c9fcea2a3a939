/// <summary>
/// Signal carrying one string payload to its listeners.
/// </summary>
public class ProducteItemClickSingle : strange.extensions.signal.impl.Signal<string>
{
}
