/// <summary>
/// Message for clash ended from one of the players' view.
/// </summary>
public class ClashOverMessage : NetworkMessageBase {
    public int mPlayerId;

    public ClashOverMessage() { }

    public ClashOverMessage(int playerId) {
        mPlayerId = playerId;
    }

    public override NetworkMessageBase CreateMessageInstance() {
        return new ClashOverMessage();
    }

    public override int GetDataSize() {
        return 1;
    }

    //Must completely overwrite all data in array! (zero if empty)
    public override void WriteData(byte[] data, ref int offset) {
        // The id is truncated to one byte, so it must lie in 0-255. Offset is not advanced.
        data[offset] = (byte)mPlayerId;
    }

    public override void ReadData(byte[] data, ref int offset) {
        mPlayerId = data[offset];
    }
}
