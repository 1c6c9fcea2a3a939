/// <summary>
/// None is 0, the default value of the enum.
/// </summary>
public enum GameObstacleId
{
    None,
    Banana,
    Bridge,
    Candy,
    Handrail,
    Rocket,
    Finish,
    Guide_left,
    Guide_right,
    Guide_up,
    Guide_finish,
}
