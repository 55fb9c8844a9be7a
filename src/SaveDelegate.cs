/// <summary>
/// Callback type that takes a SaveLoadManager.SaveLoadFile and returns nothing.
/// </summary>
public delegate void SaveDelegate(SaveLoadManager.SaveLoadFile saveFile);
