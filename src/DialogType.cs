/// <summary>
/// How a dialog is placed: Parent dialogs go under the UI parent and are the only kind
/// DialogManager.Show instantiates, Alerts go under the alert parent, Modules stay where they are
/// (a part of another dialog).
/// </summary>
public enum DialogType
{
	Parent,
	Alert,
	Module,
}
