/*
 * Names a blade part by object name, variant id and part type. ==, Equals and GetHashCode all
 * compare or mix exactly these three fields, so equal ids work as dictionary keys. Save and Load
 * read and write them in one fixed binary order.
 */
using System.IO;

public class BladePartId
{
    public string ObjectName;
    public int VariantId;
    public BladeManager.BladePartType PartType;

    public BladePartId() {}

    public BladePartId(BinaryReader reader)
    {
        Load(reader);
    }

    public BladePartId(string objectName, int variantId, BladeManager.BladePartType type)
    {
        this.ObjectName = objectName;
        this.VariantId = variantId;
        this.PartType = type;
    }

    /// <summary>
    /// Two nulls are equal and one null is unequal to anything, so comparing with null never
    /// dereferences it.
    /// </summary>
    public static bool operator ==(BladePartId a, BladePartId b)
    {
        if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
        {
            return true;
        }
        if (ReferenceEquals(a, null))
        {
            return false;
        }
        if (ReferenceEquals(b, null))
        {
            return false;
        }
        return a.PartType == b.PartType && a.ObjectName == b.ObjectName && a.VariantId == b.VariantId;
    }

    public static bool operator !=(BladePartId a, BladePartId b)
    {
        return !(a == b);
    }

    /// <summary>
    /// Writes the string, then an Int32, then a single byte, which Load reads back in the same
    /// order; the part type must fit in 0–255.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        Utility.WriteString(writer, ObjectName);
        writer.Write(VariantId);
        writer.Write((byte)PartType);
    }

    public void Load(BinaryReader reader)
    {
        ObjectName = Utility.ReadString(reader);
        VariantId = reader.ReadInt32();
        PartType = (BladeManager.BladePartType)reader.ReadByte();
    }

    public override bool Equals(object obj)
    {
        BladePartId other = obj as BladePartId;

        if (ReferenceEquals(other, null))
        {
            return false;
        }

        return PartType == other.PartType && ObjectName == other.ObjectName && VariantId == other.VariantId;
    }

    public override int GetHashCode()
    {
        // Mixes the fields with 17 and 23; a null name adds 0.
        int hash = 17;
        hash = hash * 23 + (ObjectName != null ? ObjectName.GetHashCode() : 0);
        hash = hash * 23 + VariantId.GetHashCode();
        hash = hash * 23 + PartType.GetHashCode();
        return hash;
    }
}
