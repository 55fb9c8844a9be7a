/*
 * Holds a player profile and converts it to and from a little-endian binary record, carried as
 * Base64 text by SetBase64Data and GetBase64Data. Save writes fields in a fixed order that Load
 * reads back, with the trailing invite flag optional on load. Names are derived from the two
 * tumbler values and the suffix.
 */
using System;
using System.IO;
using UnityEngine;

public class ProfileInfo
{

    public short Tumbler1 { get; set; }
    public short Tumbler2 { get; set; }

    public int Suffix { get; set; }

    public int BeymasterPoints { get; set; }

    /// <summary>
    /// Computed from the current points on each read; it is not part of the binary record.
    /// </summary>
    public int BeymasterLevel
    {
        get
        {
            return BeymasterManager.Instance.GetLevel(BeymasterPoints);
        }
    }

    public ProfileRegion Region { get; set; }

    public int Icon { get; set; }
    public Color IconColor { get; set; }

	public bool AcceptsInvites
		{
				get;
				set;
		}
	/// <summary>
	/// IsGuest and GuestNameOverride are not written by Save or read by Load.
	/// </summary>
	public bool IsGuest
		{
				get;
				set;
		}
	public string GuestNameOverride {
		get;
		set;
	}

		public void SetBase64Data(string base64Data)
		{
				var data = Convert.FromBase64String(base64Data);
				using (var buffer = new MemoryStream(data))
				using (var reader = new BinaryReader(buffer))
				{
						Load(reader);
				}
		}

    public string BuildUserName()
    {
        // Tumbler1 fills the low 16 bits and Tumbler2 the high 16; Tumbler1 3, Tumbler2 2 and
        // Suffix 7 give 3 | 131072 = 131075, so "131075#7".
        var name = ((int)Tumbler1) | (((int)Tumbler2) << 16);
        return name + "#" + Suffix;
    }

    public string GetReadableName(bool includeSuffix = true)
    {
        var firstName = NameGeneratorUtility.GetFirstName(Tumbler1);
        var secondName = NameGeneratorUtility.GetSecondName(Tumbler2);

        if (includeSuffix)
            return firstName + secondName + Suffix;

        return firstName + secondName;
    }





    public void Load(BinaryReader reader)
		{
				Tumbler1 = reader.ReadInt16();
				Tumbler2 = reader.ReadInt16();
				Suffix = reader.ReadInt32();
				BeymasterPoints = reader.ReadInt32();
				Region = (ProfileRegion)reader.ReadByte();
				Icon = reader.ReadInt32();
				var r = reader.ReadByte();
				var g = reader.ReadByte();
				var b = reader.ReadByte();
				var a = reader.ReadByte();
				IconColor = new Color(r / 255f, g / 255f, b / 255f, a / 255f);
				// A 21-byte record ends after the colour, and AcceptsInvites then keeps its
				// previous value.
				if ( reader.BaseStream.Position < reader.BaseStream.Length ) {
						AcceptsInvites = reader.ReadBoolean();
				}

		}

		public void Save(BinaryWriter writer)
		{
				writer.Write(Tumbler1);
				writer.Write(Tumbler2);
				writer.Write(Suffix);
				writer.Write(BeymasterPoints);
				writer.Write((byte)Region);
				writer.Write(Icon);
				// The cast truncates, so a channel of 0.5 is stored as 127 and loads back as about
				// 0.498.
				writer.Write((byte)( IconColor.r * 255f ));
				writer.Write((byte)( IconColor.g * 255f ));
				writer.Write((byte)( IconColor.b * 255f ));
				writer.Write((byte)( IconColor.a * 255f ));
				writer.Write(AcceptsInvites);
		}

		public string GetBase64Data()
		{
				// 22 is the exact size Save writes: 2+2+4+4+1+4+4+1 bytes; ToArray still works
				// after the writer has closed the stream.
				using (var buffer = new MemoryStream(22))
				{
						using (var writer = new BinaryWriter(buffer))
						{
								Save(writer);
						}

						return Convert.ToBase64String(buffer.ToArray());
				}
		}
}
