/*
 * Keeps one save file of named records, each holding named fields of raw bytes, and moves it
 * between memory and disk. Initialize loads the file under the app's persistent data path into a
 * SaveLoadFile tree; game code reads that tree directly or through load handlers, and fills it
 * through save handlers. RequestSave only sets a flag, and the next Update calls every save
 * handler, then writes to disk if the file, a record or a field is dirty. The write runs as a
 * queued main-thread job, and mSaveInProgress holds later requests back until that job has run,
 * after which any pending backup is handed off for upload.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SaveLoadManager
{
    // Singleton
    static SaveLoadManager s_Instance;
    /// <summary>
    /// Created on first access; Initialize must still be called before the handler or save methods,
    /// since it creates the handler lists and the loaded file.
    /// </summary>
    public static SaveLoadManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new SaveLoadManager();
            return s_Instance;
        }
    }

    /// <summary>
    /// Identifies a record or field by a name plus an int hash. Two ids are equal only when both
    /// the hash and the string match, so a loaded id matches a lookup only if its stored hash
    /// equals what HashName gives for the name now. The hash must not change between runs, which
    /// string.GetHashCode does not promise.
    /// </summary>
    public class SaveId
    {
        public SaveId(int hashedId, string stringId){ mIdHash = hashedId; mIdString = stringId; }
        public SaveId(string stringId) { mIdHash = HashName(stringId); mIdString = stringId; }

        /// <summary>
        /// Folds each UTF-16 char into the hash by xor then multiply (32-bit FNV-1a), wrapping on
        /// overflow, so the result depends only on the characters and stays the same across runs
        /// and platforms.
        /// </summary>
        private static int HashName(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
                hash = (hash ^ c) * 16777619;
            return (int)hash;
        }
        public SaveId(BinaryReader reader){ Load(reader); }

        /// <summary>
        /// Both operands are dereferenced, so comparing a null id with == or != throws; Equals
        /// handles null instead.
        /// </summary>
        public static bool operator==(SaveId id1, SaveId id2) { return id1.mIdHash==id2.mIdHash && id1.mIdString==id2.mIdString; }
        public static bool operator !=(SaveId id1, SaveId id2) { return id1.mIdHash != id2.mIdHash || id1.mIdString != id2.mIdString; }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            SaveId id = obj as SaveId;
            if ((object)id == null)
                return false;

            return mIdHash == id.mIdHash && mIdString == id.mIdString;
        }
        /// <summary>
        /// Only the hash feeds GetHashCode, which agrees with Equals because equal ids always share
        /// the hash.
        /// </summary>
        public override int GetHashCode() { return mIdHash; }
        /// <summary>
        /// Written as the int hash, the int UTF-8 byte count, then the bytes; Load reads the same
        /// three parts in that order.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write(mIdHash);
            writer.Write(Encoding.UTF8.GetByteCount(mIdString));
            writer.Write(Encoding.UTF8.GetBytes(mIdString));
        }

        public void Load(BinaryReader reader)
        {
            // The stored hash is kept as read and is not recomputed from the string.
            mIdHash = ReadIntFromBinary(reader);
            int count = ReadIntFromBinary(reader);
            byte[] stringBytes = new byte[count];
            reader.Read(stringBytes, 0, count);
            mIdString = Encoding.UTF8.GetString(stringBytes);
        }

        int mIdHash;
        string mIdString;
    }

    public class SaveLoadField
    {
        /// <summary>
        /// A new field starts dirty with no data; it is written out only once an accessor or stream
        /// write has given it bytes.
        /// </summary>
        public SaveLoadField(SaveId id) { mId = id; mDirty = true; }
        /// <summary>
        /// Reads the layout SaveLoadField.Save writes: id, int length, data bytes; a freshly loaded
        /// field is clean.
        /// </summary>
        public SaveLoadField(BinaryReader reader)
        {
            mId = new SaveId(reader);
            int count = ReadIntFromBinary(reader);
            mData = new byte[count];
            reader.Read(mData, 0, count);
            mDirty = false;
        }
        public SaveId Id { get { return mId; } }
        public bool IsDirty { get { return mDirty; } }

        /// <summary>
        /// Stored big-endian by explicit shifts, while Long and Float use BitConverter's platform
        /// byte order. Every fixed-size accessor calls EnsureValidData first, so reading or writing
        /// with a size that differs from the stored length replaces the data with zeroed bytes:
        /// reading Integer from an 8-byte Long field returns 0 and leaves 4 zero bytes. Setters
        /// compare with the value stored after that resize and mark the field dirty only when it
        /// differs.
        /// </summary>
        public int Integer
        {
            get { EnsureValidData(4); return (mData[0]<<24 | mData[1]<<16 | mData[2]<<8 | mData[3]); }
            set { EnsureValidData(4); if ((mData[0]<<24 | mData[1]<<16 | mData[2]<<8 | mData[3]) != value) { mData[0] = (byte)((value&0xFF000000)>>24); mData[1] = (byte)((value&0x00FF0000)>>16); mData[2] = (byte)((value&0x0000FF00)>> 8); mData[3] = (byte)(value&0x000000FF); mDirty = true; } }
        }

        /// <summary>
        /// Kept as UTC ticks in the 8-byte Long; the getter builds an unspecified-kind DateTime,
        /// which ToLocalTime treats as UTC before converting.
        /// </summary>
        public DateTime Date
        {
            get { return new DateTime(this.Long).ToLocalTime(); }
            set { this.Long = value.ToUniversalTime().Ticks; }
        }

        public Color Color
        {
            // Each channel takes one byte; the setter scales by 255 and truncates, so 0.5 is
            // stored as 127 and reads back as 127/255, about 0.498.
            get { EnsureValidData(4); return new Color(mData[0] / (float)255, mData[1] / (float)255, mData[2] / (float)255, mData[3] / (float)255); }
            set
            {
                EnsureValidData(4);
                byte r = (byte)(value.r * 255f), g = (byte)(value.g * 255f), b = (byte)(value.b * 255f), a  =(byte)(value.a * 255f);
                if (mData[0] != r || mData[1] != g || mData[2] != b || mData[3] != a) { mData[0] = r; mData[1] = g; mData[2] = b; mData[3] = a; mDirty = true; }
            }
        }

        public long Long
        {
            get { EnsureValidData(8); return BitConverter.ToInt64(mData, 0); }
            set { EnsureValidData(8); if (BitConverter.ToInt64(mData, 0) != value) { mData = BitConverter.GetBytes(value); mDirty = true; } }
        }

        public float Float
        {
            get { EnsureValidData(4); return BitConverter.ToSingle(mData, 0); }
            set { EnsureValidData(4); if (BitConverter.ToSingle(mData, 0) != value) { mData = BitConverter.GetBytes(value); mDirty = true; } }
        }

        public bool Boolean
        {
            get { EnsureValidData(1); return (mData[0] == 1); }
            set { EnsureValidData(1); if (value != (mData[0] == 1)) { if (value) mData[0] = 1; else mData[0] = 0; mDirty = true; } }
        }

        public string String
        {
            // An unset field reads as a one-character string made of a zero byte, since
            // EnsureValidData gives it one zero byte; bytes of any other length are decoded as
            // UTF-8 without resizing.
            get { if (mData == null) EnsureValidData(1); return Encoding.UTF8.GetString(mData); }
            set { if (mData == null || Encoding.UTF8.GetString(mData) != value) { mData = Encoding.UTF8.GetBytes(value); mDirty = true; } }
        }

        /// <summary>
        /// Lets a caller write arbitrary data through a BinaryWriter over a fresh memory stream; a
        /// second call before EndStreamWrite discards the first stream.
        /// </summary>
        public BinaryWriter BeginStreamWrite()
        {
            mMemoryStream = new MemoryStream();
            mWriter = new BinaryWriter(mMemoryStream);
            return mWriter;
        }

        /// <summary>
        /// Only the writer returned by BeginStreamWrite is accepted and any other is ignored. On a
        /// match the stream's bytes replace mData and the field is marked dirty even if the bytes
        /// are unchanged.
        /// </summary>
        public void EndStreamWrite(BinaryWriter writer)
        {
            if(mWriter == writer)
            {
                mWriter.Flush();
                mWriter.Close();
                mData = mMemoryStream.ToArray();
                mWriter = null;
                mMemoryStream = null;
                mDirty = true;
            }
        }

        /// <summary>
        /// Returns a reader over the current bytes, or null when no data has been set;
        /// SaveLoadRecord.Save uses the null case to count the fields it will write.
        /// </summary>
        public BinaryReader BeginStreamRead()
        {
            if(mData != null)
            {
                MemoryStream stream = new MemoryStream(mData);
                return new BinaryReader(stream);
            }
            return null;
        }

        /// <summary>
        /// A field without data writes nothing, yet is still marked clean.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            if (mData != null)
            {
                mId.Save(writer);
                writer.Write(mData.Length);
                writer.Write(mData);
            }
            mDirty = false;
        }

        /// <summary>
        /// Existing bytes are kept only when the length matches exactly; otherwise they are
        /// replaced with zeros.
        /// </summary>
        void EnsureValidData(int numBytes) { if (mData == null || mData.Length != numBytes) mData = new byte[numBytes]; }
        
        bool mDirty;
        SaveId mId;
        byte[] mData;

        MemoryStream mMemoryStream;
        BinaryWriter mWriter;
    };

    public class SaveLoadRecord
    {
        public SaveLoadRecord(SaveId id) { mId = id; mFields = new List<SaveLoadField>(); }
        /// <summary>
        /// Reads the id, an int field count, then that many fields in the layout SaveLoadField.Save
        /// writes.
        /// </summary>
        public SaveLoadRecord(BinaryReader reader)
        {
            mId = new SaveId(reader);
            mFields = new List<SaveLoadField>();
            int numFields = ReadIntFromBinary(reader);
            for (int i = 0; i < numFields; ++i)
            {
                SaveLoadField field = new SaveLoadField(reader);
                mFields.Add(field);
            }
        }

        public SaveId Id { get{ return mId; } }
        /// <summary>
        /// A record is dirty if it has removed a field or if any of its fields is dirty; an added
        /// field counts through its own dirty flag.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                if (mDirty) return true;
                for (int fieldIndex=0, count=mFields.Count; fieldIndex<count; fieldIndex++)
                    if (mFields[fieldIndex].IsDirty)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Matches by a SaveId built from the name, so a loaded field is found only if its stored
        /// hash equals the current hash of the name. Returns the first match; otherwise it creates
        /// and appends a dirty field when allowed, or returns null.
        /// </summary>
        public SaveLoadField GetSaveLoadField(string name, bool createIfNotPresent)
        {
            if(mFields == null)
                mFields = new List<SaveLoadField>();

            SaveId id = new SaveId(name);
            for (int fieldIndex = 0, count = mFields.Count; fieldIndex < count; fieldIndex++)
                if (mFields[fieldIndex].Id == id)
                    return mFields[fieldIndex];

            if(createIfNotPresent)
            {
                SaveLoadField newField = new SaveLoadField(id);
                mFields.Add(newField);
                return newField;
            }

            return null;
        }

        /// <summary>
        /// Removes only the first field with that name; a missing name changes nothing.
        /// </summary>
        public void RemoveSaveLoadField(string name)
        {
            if (mFields != null)
            {
                SaveId id = new SaveId(name);
                for (int fieldIndex = 0, count = mFields.Count; fieldIndex < count; fieldIndex++)
                    if (mFields[fieldIndex].Id == id)
                    {
                        mFields.Remove(mFields[fieldIndex]);
                        mDirty = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// On a field that does not exist yet the comparison reads the zeroed default, so
        /// SetFieldIfGreater("x", -3) leaves 0 stored, and the new field is still saved.
        /// </summary>
        public void SetFieldIfGreater(string name, int value) { SaveLoadField field = GetSaveLoadField(name, true); if(field.Integer < value) field.Integer = value; }
        public void SetFieldIfGreater(string name, float value) { SaveLoadField field = GetSaveLoadField(name, true); if (field.Float < value) field.Float = value; }

        public void SetField(string name, float value) { SaveLoadField field = GetSaveLoadField(name, true); field.Float = value; }
        public void SetField(string name, int value) { SaveLoadField field = GetSaveLoadField(name, true); field.Integer = value; }

        /// <summary>
        /// The count written must equal the fields that are actually emitted, so fields without
        /// data are left out here just as SaveLoadField.Save skips them.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            mId.Save(writer);

            int numFields = 0;
            for (int i = 0; i < mFields.Count; ++i)
                if (mFields[i].BeginStreamRead() != null)
                    numFields++;
            writer.Write(numFields);
            for (int i = 0; i < mFields.Count; ++i)
                mFields[i].Save(writer);

            mDirty = false;
        }

        bool mDirty;
        SaveId mId;
        List<SaveLoadField> mFields;
    };

    public class SaveLoadFile
    {
        public SaveLoadFile()
        {
            mRecords = new List<SaveLoadRecord>();
        }

        /// <summary>
        /// Top-level layout: an int record count followed by that many records.
        /// </summary>
        public SaveLoadFile(BinaryReader reader)
        {
            mRecords = new List<SaveLoadRecord>();
            int numRecords = ReadIntFromBinary(reader);
            for (int i=0; i<numRecords; ++i)
            {
                SaveLoadRecord record = new SaveLoadRecord(reader);
                mRecords.Add(record);
            }
            mDirty = false;
        }

        public bool IsDirty
        {
            get
            {
                if (mDirty)
                    return true;

                for (int recordIndex = 0, count = mRecords.Count; recordIndex < count; recordIndex++)
                    if (mRecords[recordIndex].IsDirty)
                        return true;

                return false;
            }
        }

        /// <summary>
        /// Same lookup rules as GetSaveLoadField: first match by name and hash, optional creation,
        /// else null. A newly created record stays clean until a field is added to it.
        /// </summary>
        public SaveLoadRecord GetSaveLoadRecord(string name, bool createIfNotPresent)
        {
            if (mRecords == null)
                mRecords = new List<SaveLoadRecord>();

            SaveId id = new SaveId(name);
            for (int recordIndex = 0, count = mRecords.Count; recordIndex < count; recordIndex++)
                if (mRecords[recordIndex].Id == id)
                    return mRecords[recordIndex];

            if(createIfNotPresent)
            {
                SaveLoadRecord newRecord = new SaveLoadRecord(id);
                mRecords.Add(newRecord);
                return newRecord;
            }

            return null;
        }

        public void RemoveSaveLoadRecord(string name)
        {
            if(mRecords != null)
            {
                SaveId id = new SaveId(name);
                for (int recordIndex = 0, count = mRecords.Count; recordIndex < count; recordIndex++)
                    if (mRecords[recordIndex].Id == id)
                    {
                        mRecords.Remove(mRecords[recordIndex]);
                        mDirty = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets no dirty flag; ClearSave writes to disk directly rather than going through IsDirty.
        /// </summary>
        public void RemoveAllRecords()
        {
            mRecords.Clear();
        }

        /// <summary>
        /// Each record clears its own flag and its fields' flags, then the file clears its own, so
        /// IsDirty is false after a full save.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            int numRecords = mRecords.Count;
            writer.Write(numRecords);
            for (int i = 0; i < numRecords; ++i)
                mRecords[i].Save(writer);

            mDirty = false;
        }

        bool mDirty;
        List<SaveLoadRecord> mRecords;
    }

    const string k_SaveFileExtension = ".rbd";

    string mSaveFileName;
    SaveLoadFile mSaveLoadFile;
    List<SaveDelegate> mSaveHandlers;
    List<LoadDelegate> mLoadHandlers;
    float mTimeSinceLastSave;

    bool mSaveRequested; // This value will be set if a delayed save has been requested
    bool mSaveInProgress; // This value will be set if we are writing to disk
    SaveLoadFile mBackup;    // Data to upload to the server after the next write to disk

    public string SaveFileName { get { return mSaveFileName; } }


    /// <summary>
    /// Builds persistentDataPath/GameSave/Save01.rbd and creates the folder if needed. A missing or
    /// empty file leaves an empty SaveLoadFile; otherwise the whole file is parsed here.
    /// </summary>
    public bool Initialize()
    {
        mLoadHandlers = new List<LoadDelegate>();
        mSaveHandlers = new List<SaveDelegate>();
        StringBuilder sb = new StringBuilder(1024);
        sb.Length = 0;
        sb.Append(Application.persistentDataPath);
        sb.Append("/");
        sb.Append("GameSave");
        mSaveFileName = sb.ToString();
        if (!Directory.Exists(mSaveFileName))
            Directory.CreateDirectory(mSaveFileName);
        sb.Append("/");

        sb.Append("Save01");
        sb.Append(k_SaveFileExtension);
        mSaveFileName = sb.ToString();

        if (File.Exists(mSaveFileName))
        {
            FileStream savedFile = new FileStream(mSaveFileName, FileMode.Open);
            // An empty file would throw when the record count is read, so it is treated as having
            // no save.
            if(savedFile.Length > 0)
                mSaveLoadFile = new SaveLoadFile(new BinaryReader(savedFile));
            savedFile.Close();
            savedFile.Dispose();
            Debug.Log("Loading save data from: " + mSaveFileName);
        }

        if (mSaveLoadFile == null)
            mSaveLoadFile = new SaveLoadFile();

        return true;
    }

    /// <summary>
    /// A request made while a write job is pending stays set and is handled on a later Update,
    /// after the job clears mSaveInProgress.
    /// </summary>
    public void Update(float dTime)
    {
        mTimeSinceLastSave += dTime;

        if(mSaveRequested && !mSaveInProgress)
            PerformFileSave();
    }

    /// <summary>
    /// Delegates compare by target and method, so the same method on the same object is added once;
    /// a duplicate only logs a warning.
    /// </summary>
    public void AddSaveHandler(SaveDelegate saveDelegate)
    {
        for (int handlerIndex = 0, count = mSaveHandlers.Count; handlerIndex < count; handlerIndex++)
            if (mSaveHandlers[handlerIndex] == saveDelegate)
            {
                Debug.LogWarning("Tried to add already present Save Handler");
                return;
            }
        mSaveHandlers.Add(saveDelegate);
    }

    public void RemoveSaveHandler(SaveDelegate saveDelegate)
    {
        for (int handlerIndex = 0, count = mSaveHandlers.Count; handlerIndex < count; handlerIndex ++)
            if(mSaveHandlers[handlerIndex] == saveDelegate)
            {
                mSaveHandlers.Remove(saveDelegate);
                return;
            }
        Debug.LogWarning("Tried to remove missing Save Handler");
    }

    public void AddLoadHandler(LoadDelegate loadDelegate)
    {
        for (int handlerIndex = 0, count = mLoadHandlers.Count; handlerIndex < count; handlerIndex++)
            if (mLoadHandlers[handlerIndex] == loadDelegate)
            {
                Debug.LogWarning("Tried to add already present Load Handler");
                return;
            }
        mLoadHandlers.Add(loadDelegate);
    }

    public void RemoveLoadHandler(LoadDelegate loadDelegate)
    {
        for (int handlerIndex = 0, count = mLoadHandlers.Count; handlerIndex < count; handlerIndex++)
            if (mLoadHandlers[handlerIndex] == loadDelegate)
            {
                mLoadHandlers.Remove(loadDelegate);
                return;
            }
        Debug.LogWarning("Tried to remove missing Load Handler");
    }

    public SaveLoadFile GetSaveLoadFile()
    {
        return mSaveLoadFile;
    }

    /// <summary>
    /// A null backup keeps any backup already waiting, and a non-null one replaces it. It is
    /// uploaded after the next disk write job runs, which does not happen while the file is clean.
    /// </summary>
    public void RequestSave(SaveLoadFile backup)
    {
        if (backup != null)
        {
            mBackup = backup;
        }

        mSaveRequested = true;
    }


    /// <summary>
    /// Unlike PerformFileSave, this writes to disk without running save handlers or checking
    /// IsDirty.
    /// </summary>
    public void ClearSave()
    {

        mSaveLoadFile.RemoveAllRecords();
        // The data holders read the emptied file again, as on a first start.
        foreach (LoadDelegate loadDelegate in mLoadHandlers.ToArray())
            loadDelegate(mSaveLoadFile);
        WriteSaveFileToDisk();
    }

    /// <summary>
    /// Every save handler runs first so it can push current state into the file; the disk write is
    /// skipped when nothing is dirty, but the request is cleared either way.
    /// </summary>
    void PerformFileSave()
    {
        for(int userIndex = 0, count = mSaveHandlers.Count; userIndex < count; userIndex ++)
        {
            mSaveHandlers[userIndex](mSaveLoadFile);
        }

        if(mSaveLoadFile.IsDirty)
        {            
            WriteSaveFileToDisk();
        }

        mSaveRequested = false;
        mTimeSinceLastSave = 0.0f;
    }

    /// <summary>
    /// Marks a write pending at once and does the actual write in a job queued on the main thread,
    /// which serializes mSaveLoadFile as it stands when the job runs.
    /// </summary>
    public void WriteSaveFileToDisk()
    {
        mSaveInProgress = true;

        JobQueue.Instance.AddMainThreadJob(new DelegateJob(() =>
        {
            // Setting the attributes to Normal clears a read-only flag so that FileMode.Create can
            // overwrite the file.
            if (File.Exists(mSaveFileName))
                File.SetAttributes(mSaveFileName, FileAttributes.Normal);


            // FileMode.Create truncates an existing file, so the whole tree is rewritten on each
            // save.
            FileStream fileStream = new FileStream(mSaveFileName, FileMode.Create, FileAccess.Write);
            BinaryWriter bwriter = new BinaryWriter(fileStream);

            mSaveLoadFile.Save(bwriter);


            bwriter.Flush();
            fileStream.Flush();
            fileStream.Close();
            fileStream.Dispose();  
            
            mSaveInProgress = false;
            // The backup is sent only after the local file is written, then dropped so that it is
            // sent once.
            if (mBackup != null)
            {
                Main.Instance.StartCoroutine(DataManager.Instance.UploadUserDataToServer(mBackup));
                mBackup = null;
            }
            

        }), true);
    }

    /// <summary>
    /// Decodes 4 bytes with BitConverter in the platform's byte order, while
    /// BinaryWriter.Write(int) writes little-endian. With fewer than 4 bytes left, ReadBytes
    /// returns a shorter array and ToInt32 throws.
    /// </summary>
    public static int ReadIntFromBinary(BinaryReader reader)
    {
        byte[] lengthBytes = reader.ReadBytes(4);
        return BitConverter.ToInt32(lengthBytes, 0);
    }
}
