using strange.extensions.signal.impl;

/// <summary>
/// Raised with no arguments to announce that the race pauses.
/// </summary>
public class GamePaueseSignal : Signal
{
}
