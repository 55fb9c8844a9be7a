/// <summary>
/// An arena by its id (ArenaDesc.Id), as the older code names the current arena. Converts to and
/// from the int id the save data and ArenaManager use.
/// </summary>
public struct ArenaType
{
    private int mId;

    public ArenaType(int id)
    {
        mId = id;
    }

    public int Id
    {
        get { return mId; }
    }

    public static implicit operator int(ArenaType arena)
    {
        return arena.mId;
    }

    public static implicit operator ArenaType(int id)
    {
        return new ArenaType(id);
    }

    public override string ToString()
    {
        return mId.ToString();
    }
}
