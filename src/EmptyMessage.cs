/// <summary>
/// Carries no payload: its size is zero and WriteData and ReadData touch nothing. The player id and
/// value given to the constructor are therefore not serialized, and a received instance holds them
/// at zero.
/// </summary>
public class EmptyMessage : NetworkMessageBase {
    public int mPlayerId;
    public int mValue;

    public EmptyMessage() { }

    public EmptyMessage(int playerId, int value) {
        mPlayerId = playerId;
        mValue = value;
    }

    public override NetworkMessageBase CreateMessageInstance() {
        return new EmptyMessage();
    }

    public override int GetDataSize() {
        return 0;
    }

    //Must completely overwrite all data in array! (zero if empty)
    public override void WriteData(byte[] data, ref int offset) {
    }

    public override void ReadData(byte[] data, ref int offset) {
    }
}
