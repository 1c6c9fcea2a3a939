/// <summary>
/// None is 0 and the five park tools are 1 to 5: ParkWantSomethingController draws one with
/// Random.Range(1, 6).
/// </summary>
public enum ParkToolType
{
    None = 0,
    Icecream = 1,
    Balloon = 2,
    Carousel = 3,
    Swing = 4,
    Inflatable = 5,
}
