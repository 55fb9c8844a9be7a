/// <summary>
/// Counterpart of SaveDelegate: handed the save file once it has been read.
/// </summary>
public delegate void LoadDelegate(SaveLoadManager.SaveLoadFile saveFile);
