/*
 * Parameterless signal dispatched when a rate-us popup closes or is skipped.
 */
using strange.extensions.signal.impl;

public class RateUsCloseSignal : Signal
{
}
