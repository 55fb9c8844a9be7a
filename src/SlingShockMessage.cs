/// <summary>
/// Start slingshock message.
/// </summary>
public class SlingShockMessage : NetworkMessageBase {
    public int mPlayerId;

    public SlingShockMessage() { }

    public SlingShockMessage(int playerId) {
        mPlayerId = playerId;
    }

    public override NetworkMessageBase CreateMessageInstance() {
        return new SlingShockMessage();
    }

    /// <summary>
    /// One byte: WriteData stores the player id at offset cast to byte, and ReadData reads it back
    /// unsigned, so only ids 0 to 255 come back unchanged.
    /// </summary>
    public override int GetDataSize() {
        return 1;
    }

    public override void WriteData(byte[] data, ref int offset) {
        data[offset] = (byte)mPlayerId;
    }

    public override void ReadData(byte[] data, ref int offset) {
        mPlayerId = data[offset];
    }
}
