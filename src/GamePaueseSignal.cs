using strange.extensions.signal.impl;

/// <summary>
/// Raised with no arguments; the pause signal's class name is spelled "Paue" and must be referenced
/// as written.
/// </summary>
public class GamePaueseSignal : Signal
{
	public GamePaueseSignal()
	{
	}
}
