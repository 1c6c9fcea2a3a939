/// <summary>
/// Pairs a park tool type with an index.
/// </summary>
public class ParkRoomWantSomething
{
    public ParkToolType type;
    public int index;
    public ParkRoomWantSomething(ParkToolType _type, int _index )
    {
        this.type = _type;
        this.index = _index;
    }
}

