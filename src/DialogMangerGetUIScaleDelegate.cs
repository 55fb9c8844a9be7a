/// <summary>
/// Asked by DialogManager for the current UI scale (UIManager supplies it).
/// </summary>
public delegate float DialogMangerGetUIScaleDelegate();
