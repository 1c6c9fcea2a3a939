namespace TabTale.Zenmenia
{
    /// <summary>
    /// Creates and dresses the characters; a component of the game's root.
    /// </summary>
    public class GamePlayerDressController : GameView
    {
    }
}
