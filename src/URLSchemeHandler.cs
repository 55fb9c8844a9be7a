/// <summary>
/// The last link the game was opened with (its URL scheme), kept until a screen handles it: the
/// title screen reads a shared code from it, the settings open the privacy policy it points at.
/// The platform sets it when the app is launched or resumed from a link.
/// </summary>
public static class URLSchemeHandler
{
    public static string LatestURL;
}
