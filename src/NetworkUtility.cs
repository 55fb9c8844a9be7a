using System.Net;

/// <summary>
/// Address helpers for the local multiplayer screens. A short game id is seven characters that
/// carry the last two numbers of the host's IPv4 address and its port (32 bits, five bits a
/// character); the joiner takes the first two numbers from its own local address, which is the
/// same on one local network (and on the loopback address, where runs and tests play).
/// </summary>
public static class NetworkUtility
{
    // No I, O, 0 or 1, which read alike. Upper case only: the screens upper-case what is typed.
    private const string kShortGameIdChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
    private const int kShortGameIdLength = 7;

    /// <summary>
    /// The short game id of "a.b.c.d" or "a.b.c.d:port" (no port = the default game port), or an
    /// empty string for anything else.
    /// </summary>
    public static string GetShortGameId(string address)
    {
        IPAddress ip;
        int port;
        if (!TryParseAddress(address, out ip, out port))
        {
            return string.Empty;
        }

        byte[] bytes = ip.GetAddressBytes();
        uint value = ((uint)bytes[2] << 24) | ((uint)bytes[3] << 16) | (uint)port;

        char[] code = new char[kShortGameIdLength];
        for (int i = kShortGameIdLength - 1; i >= 0; i--)
        {
            code[i] = kShortGameIdChars[(int)(value & 31)];
            value >>= 5;
        }
        return new string(code);
    }

    /// <summary>
    /// Seven characters of the code alphabet, in upper case. The first one may only be A to D,
    /// since 35 bits of characters carry 32 bits of address and port.
    /// </summary>
    public static bool IsShortGameIdValid(string shortGameId)
    {
        if (shortGameId == null || shortGameId.Length != kShortGameIdLength)
        {
            return false;
        }
        for (int i = 0; i < shortGameId.Length; i++)
        {
            if (kShortGameIdChars.IndexOf(shortGameId[i]) < 0)
            {
                return false;
            }
        }
        return kShortGameIdChars.IndexOf(shortGameId[0]) < 4;
    }

    /// <summary>
    /// The address a short game id stands for, in the form GetIPAddress gives ("a.b.c.d", or
    /// "a.b.c.d:port" when the port is not the default one); empty for an invalid id.
    /// </summary>
    public static string GetIPAddressFromShortGameId(string shortGameId)
    {
        if (!IsShortGameIdValid(shortGameId))
        {
            return string.Empty;
        }

        uint value = 0;
        for (int i = 0; i < shortGameId.Length; i++)
        {
            value = (value << 5) | (uint)kShortGameIdChars.IndexOf(shortGameId[i]);
        }

        byte[] local = IPAddress.Loopback.GetAddressBytes();
        int port = (int)(value & 0xFFFF);
        string address = local[0] + "." + local[1] + "." + ((value >> 24) & 255) + "." + ((value >> 16) & 255);
        if (port != 0 && port != NetworkConnectionManager.kDefaultGamePort)
        {
            address += ":" + port;
        }
        return address;
    }

    /// <summary>
    /// Four numbers 0-255 separated by dots, each of one to three digits, optionally followed by
    /// ":port" (1-65535). What a player types in the direct connect field.
    /// </summary>
    public static bool IsValidIPAddress(string address)
    {
        IPAddress ip;
        int port;
        return TryParseAddress(address, out ip, out port);
    }

    /// <summary>
    /// Splits "a.b.c.d[:port]"; port is the default game port when none is given.
    /// </summary>
    public static bool TryParseAddress(string address, out IPAddress ip, out int port)
    {
        ip = null;
        port = NetworkConnectionManager.kDefaultGamePort;
        if (string.IsNullOrEmpty(address))
        {
            return false;
        }

        string host = address;
        int colon = address.IndexOf(':');
        if (colon >= 0)
        {
            if (!ParseNumber(address.Substring(colon + 1), 5, out port) || port < 1 || port > 65535)
            {
                return false;
            }
            host = address.Substring(0, colon);
        }

        string[] parts = host.Split('.');
        if (parts.Length != 4)
        {
            return false;
        }
        byte[] bytes = new byte[4];
        for (int i = 0; i < 4; i++)
        {
            int number;
            if (!ParseNumber(parts[i], 3, out number) || number > 255)
            {
                return false;
            }
            bytes[i] = (byte)number;
        }
        ip = new IPAddress(bytes);
        return true;
    }

    private static bool ParseNumber(string text, int maxDigits, out int number)
    {
        number = 0;
        if (text.Length == 0 || text.Length > maxDigits)
        {
            return false;
        }
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] < '0' || text[i] > '9')
            {
                return false;
            }
            number = number * 10 + (text[i] - '0');
        }
        return true;
    }
}
