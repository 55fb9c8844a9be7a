/// <summary>
/// Told the dialog's name when a dialog has finished entering or exiting.
/// </summary>
public delegate void DialogEventDelegate(string dialogName);
