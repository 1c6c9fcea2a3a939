namespace TabTale.Zenmenia
{
    /// <summary>
    /// The babies a player can choose. The chosen one is stored as its int value.
    /// </summary>
    public enum GameCharacterTypes
    {
        Ada,
        Bella,
        Kelly,
        Regina,
    }
}
