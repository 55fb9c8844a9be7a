/// <summary>
/// Holds constant folder names, a save file name and autosave settings; autosaves are off, with an
/// interval of 30.
/// </summary>
public static class PlatformSettings
{
    public const string kDialogFolder = "Dialogs";
    public const string kInGameEditorDialogFolder = "GameEditor/Dialogs";

    public const float k_TimeBetweenAutoSaves = 30;
    public const bool k_EnableAutoSaves = false;

    public const string k_SaveFolder = "GameSave";
    public const string k_SaveFileName = "Save01";
}
