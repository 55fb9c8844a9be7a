/// <summary>
/// Serializes a player id and a value as two bytes, the id at offset and the value at offset plus
/// one. Each is cast to byte, so only 0 to 255 come back unchanged, and ReadData restores them as
/// unsigned.
/// </summary>
public class ClashUpdateMessage : NetworkMessageBase {
    public int mPlayerId;
    public int mValue;

    public ClashUpdateMessage() { }

    public ClashUpdateMessage(int playerId, int value) {
        mPlayerId = playerId;
        mValue = value;
    }

    public override NetworkMessageBase CreateMessageInstance() {
        return new ClashUpdateMessage();
    }

    public override int GetDataSize() {
        return 2;
    }

    public override void WriteData(byte[] data, ref int offset) {
        data[offset] = (byte)mPlayerId;
        data[offset + 1] = (byte)mValue;
    }

    public override void ReadData(byte[] data, ref int offset) {
        mPlayerId = data[offset];
        mValue = data[offset + 1];
    }
}
