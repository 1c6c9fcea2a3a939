/// <summary>
/// A bedroom tool type paired with an index, both set by the constructor.
/// </summary>
public class BedRoomWantSomething
{
    public BedRoomToolType type;
    public int index;
    public BedRoomWantSomething(BedRoomToolType _type, int _index)
    {
        type = _type;
        index = _index;
    }
}
