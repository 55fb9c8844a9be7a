/*
 * Defines the contract every message here implements and the shared byte helpers the messages
 * build on. A receiver gets a blank object from CreateMessageInstance and fills it with ReadData.
 * A sender sizes a buffer with GetDataSize and fills it with WriteData. Both methods must
 * therefore visit fields in the same order, and the size must equal the bytes written. Each Write
 * and Read helper advances offset by exactly the value its matching Size method returns.
 */
using UnityEngine;

public abstract class NetworkMessageBase {
    public abstract NetworkMessageBase CreateMessageInstance();

    public abstract int GetDataSize();

    public abstract void WriteData(byte[] data, ref int offset);

    public abstract void ReadData(byte[] data, ref int offset);

    public delegate void MessageHandlerDelegate(NetworkMessageBase message);

    public delegate bool MessageValidationDelegate(NetworkMessageBase message);


    #region convenience methods

    /// <summary>
    /// Uses BitConverter, so the four bytes follow the platform's byte order, unlike the fixed
    /// big-endian layout of ints and shorts.
    /// </summary>
    public static void WriteFloat(float value, byte[] data, ref int offset) {
        byte[] valueBytes = System.BitConverter.GetBytes(value);
        data[offset++] = valueBytes[0];
        data[offset++] = valueBytes[1];
        data[offset++] = valueBytes[2];
        data[offset++] = valueBytes[3];
    }

    public static float ReadFloat(byte[] data, ref int offset) {
        float value = System.BitConverter.ToSingle(data, offset);
        offset += 4;
        return value;
    }

    public static int FloatSize() {
        return 4;
    }

    /// <summary>
    /// Writes big-endian, most significant byte first: -2 becomes FF FF FF FE.
    /// </summary>
    public static void WriteInt(int value, byte[] data, ref int offset) {
        data[offset++] = (byte)((value & 0xFF000000) >> 24);
        data[offset++] = (byte)((value & 0x00FF0000) >> 16);
        data[offset++] = (byte)((value & 0x0000FF00) >> 8);
        data[offset++] = (byte)(value & 0x000000FF);
    }

    /// <summary>
    /// Shifting the first byte into the top bits restores the sign: FF FF FF FE reads back as -2.
    /// </summary>
    public static int ReadInt(byte[] data, ref int offset) {
        int value = 0;
        value |= data[offset++] << 24;
        value |= data[offset++] << 16;
        value |= data[offset++] << 8;
        value |= data[offset++];
        return value;
    }

    public static void WriteShort(short value, byte[] data, ref int offset) {
        data[offset++] = (byte)((value & 0xFF00) >> 8);
        data[offset++] = (byte)(value & 0x00FF);
    }

    /// <summary>
    /// Rebuilds the unsigned 16-bit value, and the cast restores the sign: FF FE gives 65534, which
    /// becomes -2.
    /// </summary>
    public static short ReadShort(byte[] data, ref int offset) {
        int value = 0;
        value |= data[offset++] << 8;
        value |= data[offset++];
        return (short)value;
    }

    public static int IntSize() {
        return 4;
    }

    public static void WriteBool(bool value, byte[] data, ref int offset) {
        if (value == true) {
            data[offset++] = 1;
        } else {
            data[offset++] = 0;
        }
    }

    /// <summary>
    /// Only a byte equal to 1 reads as true; any other value reads as false.
    /// </summary>
    public static bool ReadBool(byte[] data, ref int offset) {
        byte value = data[offset++];
        return value == 1 ? true : false;
    }

    public static int BoolSize() {
        return 1;
    }

    /// <summary>
    /// The layout is a one-byte length prefix followed by the UTF-8 bytes, so the prefix counts
    /// bytes, not characters. "héllo" has 5 characters but writes prefix 6 and 6 bytes, 7 in all,
    /// as StringSize reports.
    /// </summary>
    public static void WriteString(string value, byte[] data, ref int offset) {
        byte writeLength = (byte)System.Text.Encoding.UTF8.GetByteCount(value);
        data[offset++] = writeLength;
        System.Text.Encoding.UTF8.GetBytes(value, 0, value.Length, data, offset);
        offset += writeLength;
    }

    public static string ReadString(byte[] data, ref int offset) {
        byte readLength = data[offset++];
        string value = System.Text.Encoding.UTF8.GetString(data, offset, readLength);
        offset += readLength;
        return value;
    }

    public static int StringSize(string value) {
        int count = System.Text.Encoding.UTF8.GetByteCount(value);
        int totalSize = count + 1;
        return totalSize;
    }

    public static void WriteByte(byte value, byte[] data, ref int offset) {
        data[offset++] = value;
    }

    public static byte ReadByte(byte[] data, ref int offset) {
        return data[offset++];
    }

    public static int ByteSize() {
        return 1;
    }

    public static void WriteVector3(Vector3 value, byte[] data, ref int offset) {
        WriteFloat(value.x, data, ref offset);
        WriteFloat(value.y, data, ref offset);
        WriteFloat(value.z, data, ref offset);
    }

    /// <summary>
    /// C# evaluates arguments left to right, so x, y and z are read in the order WriteVector3 wrote
    /// them.
    /// </summary>
    public static Vector3 ReadVector3(byte[] data, ref int offset) {
        return new Vector3(ReadFloat(data, ref offset), ReadFloat(data, ref offset), ReadFloat(data, ref offset));
    }

    public static int Vector3Size() {
        return FloatSize() * 3;
    }
    #endregion
}
