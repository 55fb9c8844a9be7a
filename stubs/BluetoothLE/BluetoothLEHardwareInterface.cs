// Stand-in for the BluetoothLEHardwareInterface plugin (Bluetooth LE central). Plain: there is one
// peripheral, a remote-control blade, which a scan finds, which connects (reporting its service and
// characteristic), and which records every write made to it while connected (Writes). Callbacks are
// called at once, on the caller's thread.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BluetoothLEHardwareInterface
{
    /// <summary>Address and advertised name of the stand-in peripheral.</summary>
    public const string PeripheralAddress = "00:00:00:00:00:01";
    public const string PeripheralName = "SelroTor";

    /// <summary>Its one service and characteristic (full 128-bit UUIDs).</summary>
    public const string ServiceUUID = "0000a00a-0000-1000-8000-00805f9b34fb";
    public const string CharacteristicUUID = "0000ffa1-0000-1000-8000-00805f9b34fb";

    /// <summary>One write received by the peripheral.</summary>
    public class Write
    {
        public string Service;
        public string Characteristic;
        public byte[] Data;
        public bool WithResponse;
    }

    /// <summary>Every write the peripheral received, oldest first (tests read and may clear it).</summary>
    public static readonly List<Write> Writes = new List<Write>();

    private static readonly object s_Lock = new object();
    private static bool s_Initialized;
    private static bool s_Connected;
    private static Action<string> s_DisconnectAction;

    public static void Initialize(bool asCentral, bool asPeripheral, Action action, Action<string> errorAction)
    {
        if (!asCentral)
        {
            if (errorAction != null)
                errorAction("Only the central role is available");
            return;
        }
        s_Initialized = true;
        if (action != null)
            action();
    }

    /// <summary>Scans; the stand-in peripheral is found at once (action gets its address and name).</summary>
    public static void ScanForPeripheralsWithServices(string[] serviceUUIDs, Action<string, string> action,
        Action<string, string, int, byte[]> actionAdvertisingInfo, bool rssiOnly)
    {
        if (!s_Initialized)
        {
            Debug.LogError("BLE: scan before Initialize");
            return;
        }
        if (serviceUUIDs != null && serviceUUIDs.Length > 0 && Array.FindIndex(serviceUUIDs, u => SameUUID(u, ServiceUUID)) < 0)
            return;
        if (action != null)
            action(PeripheralAddress, PeripheralName);
        if (actionAdvertisingInfo != null)
            actionAdvertisingInfo(PeripheralAddress, PeripheralName, -50, new byte[0]);
    }

    /// <summary>Stops a scan; the stand-in's scan has already reported its one peripheral.</summary>
    public static void StopScan()
    {
    }

    /// <summary>Connects to the peripheral at the address: connectAction(address), then the
    /// service and characteristic reports; disconnectAction is kept for a later disconnect.</summary>
    public static void ConnectToPeripheral(string name, Action<string> connectAction, Action<string, string> serviceAction,
        Action<string, string, string> characteristicAction, Action<string> disconnectAction)
    {
        if (!s_Initialized || name != PeripheralAddress)
        {
            Debug.LogError("BLE: no peripheral at " + name);
            return;
        }
        s_Connected = true;
        s_DisconnectAction = disconnectAction;
        if (connectAction != null)
            connectAction(PeripheralAddress);
        if (serviceAction != null)
            serviceAction(PeripheralAddress, ServiceUUID);
        if (characteristicAction != null)
            characteristicAction(PeripheralAddress, ServiceUUID, CharacteristicUUID);
    }

    /// <summary>Writes length bytes of data to the characteristic; the peripheral records it when
    /// connected and it is its characteristic. action(characteristic) is called after a write.</summary>
    public static void WriteCharacteristic(string name, string service, string characteristic, byte[] data, int length,
        bool withResponse, Action<string> action)
    {
        if (!s_Connected || name != PeripheralAddress || !SameUUID(service, ServiceUUID) || !SameUUID(characteristic, CharacteristicUUID))
        {
            Debug.LogWarning("BLE: write to " + name + " " + characteristic + " went nowhere");
            return;
        }
        var bytes = new byte[Math.Min(length, data.Length)];
        Array.Copy(data, bytes, bytes.Length);
        lock (s_Lock)
            Writes.Add(new Write { Service = service, Characteristic = characteristic, Data = bytes, WithResponse = withResponse });
        if (action != null)
            action(characteristic);
    }

    /// <summary>Disconnects: action(address) and the connect-time disconnectAction(address) are called.</summary>
    public static void DisconnectPeripheral(string name, Action<string> action)
    {
        if (!s_Connected || name != PeripheralAddress)
            return;
        s_Connected = false;
        Action<string> onDisconnect = s_DisconnectAction;
        s_DisconnectAction = null;
        if (action != null)
            action(name);
        if (onDisconnect != null)
            onDisconnect(name);
    }

    // UUIDs compare case-insensitively, a 4-digit short form matching its full base-UUID form.
    private static bool SameUUID(string a, string b)
    {
        return string.Equals(FullUUID(a), FullUUID(b), StringComparison.OrdinalIgnoreCase);
    }

    private static string FullUUID(string uuid)
    {
        if (uuid != null && uuid.Length == 4)
            return "0000" + uuid + "-0000-1000-8000-00805f9b34fb";
        return uuid;
    }
}
