/*
 * A signal with no arguments; listeners only learn that it was dispatched.
 */
using strange.extensions.signal.impl;

public class GameResumeSignal : Signal
{
}
