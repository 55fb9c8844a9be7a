/*
 * Drives a Bluetooth LE peripheral through the BluetoothLEHardwareInterface plugin and sends it
 * 20-byte motor and LED command packets. Connect starts a coroutine that initializes the radio
 * once, scans for a matching device, and connects to it. The plugin callbacks move CurrentState
 * forward, and the coroutine's wait loops watch that state. The public Instance, the static
 * feedback strings and the OnEvent and OnDisconnect events are how other code observes progress.
 * Attacks are sequences of Command objects parsed from eight-row CSV tables and sent one every
 * 0.25 seconds by AttackCoroutine.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RCBladeController : MonoBehaviour
{
    /// <summary>
    /// Optional UI text that OutputLine appends to and ClearOutput empties; every use checks it for
    /// null first.
    /// </summary>
    public Text Output;

    /// <summary>
    /// Set by Connect; when false, OnDeviceFound only accepts addresses that the save data reports
    /// as known.
    /// </summary>
    private bool _acceptNewDevices;
    private string _deviceId;
    private bool _initialized;
    /// <summary>
    /// Marks a disconnect the caller asked for, so OnDeviceDisconnected does not report it as
    /// unexpected; ConnectSequence resets it.
    /// </summary>
    private bool _disconnecting;
    /// <summary>
    /// Incremented at the start of each ConnectSequence run, so an older run can tell that a newer
    /// one has started and stop.
    /// </summary>
    private int _connectSequence;

    #region Public Members

    public event EventHandler<BLEEventArgs> OnEvent;
    public event EventHandler OnDisconnect;

    public static RCBladeController Instance { get; private set; }
    /// <summary>
    /// Set to localized text when initialization fails or the link drops unexpectedly, and cleared
    /// to null at the start of each connect attempt.
    /// </summary>
    public static string FeedbackHeader { get; set; }
    public static string FeedbackMessage { get; set; }

    /// <summary>
    /// Stored in normalized form so they can be compared directly with the normalized UUIDs
    /// reported by the plugin.
    /// </summary>
    private static readonly string SERVICE_ID = NormalizeUUID("A00A");
    private static readonly string CHARACTERISTIC_ID = NormalizeUUID("FFA1");

    private void Start()
    {
        // Instance is only available after Unity has called Start on this component.
        Instance = this;
    }

    public void BeginAttack(Command[] attackCommands)
    {
        StartCoroutine(AttackCoroutine(attackCommands));
    }

    /// <summary>
    /// Each command is sent 0.25 seconds after the previous one. Attack1 of AttackGroupA holds 18
    /// commands, which gives 4.5 seconds of waits before the final stop packet.
    /// </summary>
    private IEnumerator AttackCoroutine(Command[] attackCommands)
    {
        OutputLine("Starting Attack!");
        foreach (var command in attackCommands)
        {
            SendCommand(command);
            yield return new WaitForSeconds(.25f);
        }
        // Be sure to stop the motors and LEDs
        SendCommand(new Command(0, LED.Off, LED.Off, LED.Off));
        OutputLine("Attack Done!");
    }

    public string DeviceId
    {
        get { return _deviceId; }
    }

    public State CurrentState { get; private set; }

    #endregion

    #region Initialization

    private void ClearOutput()
    {
        if (Output != null)
            Output.text = string.Empty;
    }

    /// <summary>
    /// Sends each message to three places: the Unity log with a "BLE: " prefix, the optional Output
    /// text, and OnEvent subscribers.
    /// </summary>
    private void OutputLine(string line)
    {
        Debug.Log("BLE: " + line);

        if (Output != null)
            Output.text += line + "\n";

        if (OnEvent != null)
            OnEvent(this, new BLEEventArgs(line));
    }

    /// <summary>
    /// A 4-character short UUID is placed inside the standard Bluetooth base UUID. For example,
    /// "A00A" becomes "0000A00A-0000-1000-8000-00805F9B34FB". Longer strings are only uppercased,
    /// so comparisons ignore letter case.
    /// </summary>
    private static string NormalizeUUID(string uuid)
    {
        // Match the "as given" UUID to the base UUID
        // > Convert to full 128-bit uuid string
        if (uuid.Length == 4)
        {
            return ("0000" + uuid + "-0000-1000-8000-00805f9b34fb").ToUpperInvariant();
        }
        else
        {
            return uuid.ToUpperInvariant();
        }
    }

    public void Connect(bool acceptNewDevices = true)
    {
        // A new attempt may start only from a resting state. Calling Connect while a sequence is
        // running only logs a message.
        if (CurrentState == State.None || CurrentState == State.Disconnected || CurrentState == State.Failed)
        {
            _acceptNewDevices = acceptNewDevices;
            StartCoroutine(ConnectSequence());
        }
        else
        {
            OutputLine("Unable to scan from " + CurrentState + " state.");
        }
    }

    /// <summary>
    /// The outcome depends on the current state. During Scanning, it sets the state to None, which
    /// makes ConnectSequence's scan loop exit. While Connecting or Connected, it asks the plugin to
    /// disconnect, and OnDeviceDisconnected finishes the work. From Failed, it resets to None so
    /// Connect can be retried.
    /// </summary>
    public void Disconnect()
    {
        _disconnecting = true;
        if (CurrentState == State.Scanning)
        {
            OutputLine("Stopping scan.");
            BluetoothLEHardwareInterface.StopScan();
            CurrentState = State.None;
        }
        else if (CurrentState == State.Connected || CurrentState == State.Connecting) 
        {
            OutputLine("Disconnecting.");
            BluetoothLEHardwareInterface.DisconnectPeripheral(_deviceId, null);
        }
        else if(CurrentState == State.Failed)
        {
            CurrentState = State.None;
        }
        else
        {
            OutputLine("Not currently scanning.");
        }
    }
    
    /// <summary>
    /// Plugin success callback. The change from Initializing ends the wait loop in ConnectSequence.
    /// </summary>
    private void OnInitialize()
    {
        CurrentState = State.Initialized;
        OutputLine("Successfully initialized.");
    }

    /// <summary>
    /// Does nothing unless initialization is still pending. It sets Failed, which makes
    /// ConnectSequence stop before scanning. Debug builds append the raw error text to the message.
    /// </summary>
    public void HandleFailedInitialize(string error)
    {
        if (CurrentState == State.Initializing)
        {
            CurrentState = State.Failed;
            FeedbackHeader = Translator.Instance.Token("rc_bluetooth_fail_header");
            FeedbackMessage = Translator.Instance.Token("rc_bluetooth_fail_content");

            if (Debug.isDebugBuild)
                FeedbackMessage += " [Bluetooth initialize failed: " + (error ?? string.Empty) + "]";
        }        
    }

    private void OnInitializeFailed(string error)
    {
        HandleFailedInitialize(error);
        OutputLine("Error initializing: " + error);
    }

    /// <summary>
    /// Ignored unless a connection was requested, so a late callback after a disconnect cannot mark
    /// the controller as Connected.
    /// </summary>
    private void OnDeviceConnected(string address)
    {
        if (CurrentState == State.Connecting)
        {
            CurrentState = State.Connected;
            OutputLine("Connected!");
        }
    }

    /// <summary>
    /// Fills the feedback strings, sets Disconnected, and raises OnDisconnect for subscribers.
    /// </summary>
    public void HandleUnexpectedDisconnect(string error)
    {
        FeedbackHeader = Translator.Instance.Token("rc_disconnected_header");
        FeedbackMessage = Translator.Instance.Token("rc_disconnected_content");

        if (Debug.isDebugBuild)
            FeedbackMessage += " [Unexpected disconnection: " + (error ?? string.Empty) + "]";

        CurrentState = State.Disconnected;
        if (OnDisconnect != null)
            OnDisconnect(this, EventArgs.Empty);
    }

    /// <summary>
    /// When the disconnect was not requested through Disconnect, it goes through
    /// HandleUnexpectedDisconnect first. In both cases the flag is then cleared and the state ends
    /// at Disconnected.
    /// </summary>
    private void OnDeviceDisconnected(string address)
    {
        if (!_disconnecting)
            HandleUnexpectedDisconnect(address);

        _disconnecting = false;
        CurrentState = State.Disconnected;
        OutputLine("Disconnected");
    }

    private void OnDeviceFound(string address, string name)
    {
        // Only the first device whose name matches ignoring case is taken. After _deviceId is set,
        // further scan results are ignored, and the scan loop in ConnectSequence ends.
        if (_deviceId == null && name.ToUpperInvariant() == "SELROTOR")
        {
            if (_acceptNewDevices || PlayerSaveDataManager.Instance.IsDeviceKnown(address))
            {
                _deviceId = address;
                OutputLine(string.Format("Found {0}", _deviceId));
            }
        }
    }
    
    private void OnCharacteristicFound(string address, string service, string characteristic)
    {
        // Only logs a match. Sending does not wait for this callback and uses the fixed SERVICE_ID
        // and CHARACTERISTIC_ID directly.
        if (NormalizeUUID(service) == SERVICE_ID && NormalizeUUID(characteristic) == CHARACTERISTIC_ID)
        {
            OutputLine("Found Characteristic");
        }
    }
    
    private IEnumerator ConnectSequence()
    {
        // Taking the new number first lets the check after the half-second pause detect that a
        // newer call has replaced this run.
        int sequenceId = ++_connectSequence;
        FeedbackHeader = null;
        FeedbackMessage = null;
        _disconnecting = false;
        _deviceId = null;
        // The plugin is initialized only once per component. Later calls go straight to scanning.
        if (!_initialized)
        {
            CurrentState = State.Initializing;
            OutputLine("Initializing...");
            BluetoothLEHardwareInterface.Initialize(true, false, OnInitialize, OnInitializeFailed);
            // Polls once per frame until OnInitialize or OnInitializeFailed changes the state.
            while (CurrentState == State.Initializing)
                yield return null;
            if (CurrentState != State.Initialized)
                yield break;
            _initialized = true;
            yield return new WaitForSeconds(0.75f);
        }

        CurrentState = State.Scanning;
        OutputLine("Scanning...");
        BluetoothLEHardwareInterface.ScanForPeripheralsWithServices(null, OnDeviceFound, null, false);
        // Exits when a device is found, or when Disconnect has moved the state away from Scanning.
        while (_deviceId == null && CurrentState == State.Scanning)
            yield return null;
        if (CurrentState != State.Scanning)
            yield break;
        BluetoothLEHardwareInterface.StopScan();

        // The pause comes after StopScan and before the connect request, so the state is checked
        // again after it.
        yield return new WaitForSeconds(.5f);
        // A Disconnect during the pause, or a newer sequence, ends this one without connecting.
        if (CurrentState != State.Scanning || sequenceId != _connectSequence)
            yield break;

        CurrentState = State.Connecting;
        // OnDeviceDisconnected is registered here, and it handles both a requested disconnect and
        // a dropped link.
        BluetoothLEHardwareInterface.ConnectToPeripheral(_deviceId, OnDeviceConnected, null, OnCharacteristicFound, OnDeviceDisconnected);
    }

    #endregion

    #region Commands

    public void SendCommand(Command command)
    {
        SendCommand(command.CommandBytes());
    }

    public void SendCommand(byte[] data)
    {
        BluetoothLEHardwareInterface.WriteCharacteristic(_deviceId, SERVICE_ID, CHARACTERISTIC_ID, data, data.Length, false, null);

        // Formats each byte as two uppercase hex digits with no separators. For example, the bytes
        // 0x0A and 0xFF produce "0AFF".
        string hex = string.Concat((from x in data select x.ToString("X2")).ToArray());
        OutputLine("Sending Command: " + hex);
    }

    private const int ZA_CMD_01 = 0xE0; //224
    private const int ZA_CMD_02 = 0xE1; //225
    private const int ZA_CMD_03 = 0xE2; //226

    public enum LEDState
    {
        On,
        Off,
        Blink,
    }

    /// <summary>
    /// Describes one packet: four motors and three LEDs. A null motor or LED is encoded the same
    /// way as off.
    /// </summary>
    public class Command
    {
        public Motor Right;
        public Motor Left;
        public Motor Forward;
        public Motor Back;
        public LED White;
        public LED Red;
        public LED Blue;

        public Command()
        {
        }

        public Command(int xAxis)
        {
            SetXAxis(xAxis);
        }

        public Command(int xAxis, LED white, LED red, LED blue) : this(xAxis)
        {
            White = white;
            Red = red;
            Blue = blue;
        }

        /// <summary>
        /// The sign chooses the motor and the magnitude becomes its value. For example, -30 turns
        /// Left on with Value 30 and turns Right off. Zero turns both off, with Value left at 0.
        /// </summary>
        private void SetXAxis(int xAxis)
        {
            if (xAxis < 0)
            {
                Right = new Motor() { On = false };
                Left = new Motor() { On = true, Value = -xAxis };
            }
            else if (xAxis > 0)
            {
                Right = new Motor() { On = true, Value = xAxis };
                Left = new Motor() { On = false };
            }
            else
            {
                Right = new Motor() { On = false };
                Left = new Motor() { On = false };
            }
        }

        /// <summary>
        /// Only ever sets bits and never clears them, so callers start from 0 and set each bit
        /// once.
        /// </summary>
        private static int SetFlag(int flags, int bit, bool value)
        {
            if (value)
                flags |= 1 << bit;
            return flags;
        }

        private static int SetFlag(int flags, int bit, object value)
        {
            return SetFlag(flags, bit, value != null);
        }

        /// <summary>
        /// Off or null writes nothing. On sets statusBit. Blink sets statusBit + 1 and writes the
        /// on time and off time big-endian into four bytes at offset. For example, Blink(5,20)
        /// totals 25, which is under 250, so 112 (225 / 2) is added to each side. That gives on 117
        /// and off 132, written as 00 75 00 84.
        /// </summary>
        public static void WriteLED(LED led, ref int ledStatus, int statusBit, byte[] command, int offset)
        {
            if (led == null || led.State == LEDState.Off)
                return;

            if (led.State == LEDState.On)
                ledStatus = SetFlag(ledStatus, statusBit, true);

            if (led.State == LEDState.Blink)
            {
                int on = led.OnTime;
                int off = led.OffTime;
                int total = on + off;
                //Make sure the LEDs stay on for an appropriate time
                if (total < 250)
                {
                    int extra = 250 - total;
                    on += extra / 2;
                    off += extra / 2;
                }
                ledStatus = SetFlag(ledStatus, statusBit + 1, true);
                command[offset + 0] = (byte)((on >> 8) & 0xFF);
                command[offset + 1] = (byte)((on >> 0) & 0xFF);
                command[offset + 2] = (byte)((off >> 8) & 0xFF);
                command[offset + 3] = (byte)((off >> 0) & 0xFF);
            }
        }

        /// <summary>
        /// The packet is 20 bytes. Byte 0 is the command code and byte 1 holds the on flags: bits 7
        /// to 4 for the Right, Left, Forward and Back motors, and bits 3 to 1 for Red, Blue and
        /// White. Bytes 2 to 5 hold the motor values and byte 6 the LED status. Bytes 7, 11 and 15
        /// start the blink times for Red, Blue and White, and byte 19 stays zero.
        /// </summary>
        public byte[] CommandBytes()
        {
            int flag = 0;
            flag = SetFlag(flag, 7, IsOn(Right));
            flag = SetFlag(flag, 6, IsOn(Left));
            flag = SetFlag(flag, 5, IsOn(Forward));
            flag = SetFlag(flag, 4, IsOn(Back));
            flag = SetFlag(flag, 3, IsOn(Red));
            flag = SetFlag(flag, 2, IsOn(Blue));
            flag = SetFlag(flag, 1, IsOn(White));
            byte[] command = new byte[20];
            command[0] = ZA_CMD_02;
            command[1] = (byte)flag;
            WriteMotor(command, 2, Right);
            WriteMotor(command, 3, Left);
            WriteMotor(command, 4, Forward);
            WriteMotor(command, 5, Back);

            int ledStatus = 0;
            WriteLED(Red, ref ledStatus, 4, command, 7);
            WriteLED(Blue, ref ledStatus, 2, command, 11);
            WriteLED(White, ref ledStatus, 0, command, 15);
            // Written last, after all three WriteLED calls have added their bits. Red uses bits 4
            // and 5, Blue bits 2 and 3, and White bits 0 and 1.
            command[6] = (byte)ledStatus;
            return command;
        }

        /// <summary>
        /// The motor value goes into a single byte, so only the low 8 bits are kept. For example,
        /// 300 would be written as 44. Off or null motors leave the byte at 0.
        /// </summary>
        public void WriteMotor(byte[] command, int offset, Motor motor)
        {
            if (motor == null || !motor.On)
                return;

            command[offset++] = (byte)motor.Value;
        }
    }

    public static bool IsOn(LED led)
    {
        return led != null && led.State != LEDState.Off;
    }

    public static bool IsOn(Motor motor)
    {
        // Checks Value rather than On. For motors set by SetXAxis, off motors have Value 0, so the
        // flag bit and the written byte agree.
        return motor != null && motor.Value > 0;
    }

    public class Motor
    {
        public bool On;
        public int Value;
    }

    public class LED
    {
        public LEDState State;
        public int OnTime;
        public int OffTime;

        /// <summary>
        /// Each read returns a new instance, so changing a returned LED never affects other
        /// commands.
        /// </summary>
        public static LED Off
        {
            get
            {
                return new LED() { State = LEDState.Off };
            }
        }

        public static LED On
        {
            get
            {
                return new LED() { State = LEDState.On };
            }
        }

        public static LED Blink(int onTime, int offTime)
        {
            return new LED() { State = LEDState.Blink, OnTime = onTime, OffTime = offTime };
        }
    }

    #endregion

    #region State

    /// <summary>
    /// The usual path is None, Initializing, Initialized, Scanning, Connecting, Connected, then
    /// Disconnected. Failed is reached only from Initializing, and Connect accepts only None,
    /// Disconnected or Failed.
    /// </summary>
    public enum State
    {
        None,
        Initializing,
        Initialized,
        Scanning,
        Connecting,
        Connected,
        Disconnected,
        Failed,
    }

    #endregion

    #region Data structures

    public class BLEEventArgs : EventArgs
    {
        public BLEEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    #endregion

    #region Attack Descriptions

    /// <summary>
    /// The table has eight text rows. Rows 0 to 3 give the X-axis move, White, Red and Blue for
    /// Attack1, and rows 4 to 7 give the same for Attack2. Each column becomes one command.
    /// </summary>
    public class AttackGroup
    {
        public readonly Command[] Attack1;
        public readonly Command[] Attack2;

        public AttackGroup(string csv)
        {
            // Exactly eight lines are required and every row must have the same number of cells.
            // Otherwise the constructor throws, and for the static tables below that surfaces as a
            // type initialization failure.
            var lines = csv.Split('\n');
            if (lines.Length != 8)
                throw new Exception("Invalid attack format");
            var items = new string[8][];
            int length = -1;
            for (int i = 0; i < 8; i++)
            {
                // Trimming removes spaces and any carriage return left by CRLF line endings in the
                // verbatim strings.
                items[i] = lines[i].Split(',').Select(cell => cell.Trim()).ToArray();
                if (length != -1 && items[i].Length != length)
                    throw new Exception("Invalid attack format");
                length = items[i].Length;
            }

            Attack1 = ParseAttack(items, 0);
            Attack2 = ParseAttack(items, 4);
        }

        /// <summary>
        /// An empty cell means Off and "on" means On. Any other value must be two integers split by
        /// a backslash, such as "5\20", which gives Blink(5, 20).
        /// </summary>
        private static LED ParseLED(string value)
        {
            if (string.IsNullOrEmpty(value))
                return LED.Off;
            if (value == "on")
                return LED.On;
            var parts = value.Split('\\');
            if (parts.Length != 2)
                throw new Exception("Invalid LED value format: " + value);
            return LED.Blink(int.Parse(parts[0]), int.Parse(parts[1]));
        }

        private static Command[] ParseAttack(string[][] items, int offset)
        {
            int length = items[offset].Length;
            var commands = new Command[length];
            for (int i = 0; i < length; i++)
            {
                // An empty move cell means 0, which stops both X-axis motors. For example, the
                // first column of AttackGroupA gives Command(50, Blink(5,20), Off, Off), which
                // turns Right on with value 50.
                int move = string.IsNullOrEmpty(items[offset][i]) ? 0 : int.Parse(items[offset][i]);
                var white = ParseLED(items[offset + 1][i]);
                var red = ParseLED(items[offset + 2][i]);
                var blue = ParseLED(items[offset + 3][i]);
                commands[i] = new RCBladeController.Command(move, white, red, blue);
            }
            return commands;
        }
    }

    public static readonly AttackGroup AttackGroupA = new AttackGroup(@"50,50,60,75,75,75,75,-30,-40,-30,50,50,60,90,100,100,100,100
5\20,5\20,,5\20,5\20,,5\20,5\20,,5\20,5\20,,5\20,5\20,,5\20,5\20,
,,20\5,on,,20\5,on,,20\5,on,on,20\5,,,20\5,on,on,20\5
,5\20,,,5\20,,,5\20,,,,,5\20,5\20,,,,
-50,-50,-60,-75,-75,-75,-75,30,40,30,-50,-50,-60,-90,-100,-100,-100,-100
,,,,,,,10\15,,10\15,,,,10\15,,10\15,,10\15
100\25,100\25,100\25,50\75,50\75,100\25,100\25,15\10,15\10,15\10,15\10,100\25,100\25,15\10,15\10,20\5,20\5,15\10
,5\20,5\20,,,,,,,,,5\20,5\20,,,,,");

    public static readonly AttackGroup AttackGroupB = new AttackGroup(@"50,50,90,100,-50,-50,90,90,-40,-40,80,90,100,80,90,100,80,90,100,100
,,,5\20,,5\20,,,,,,5\20,,,,,,,,
,,,,,,5\20,5\20,,,,5\20,,,,,,5\20,5\20,
10\15,10\15,15\10,20\5,20\5,on,,,20\5,20\5,,15\10,,10\15,10\15,15\10,15\10,20\5,20\5,on
-50,-50,-90,-100,50,50,-90,-90,40,40,-80,-90,-100,-80,-90,-100,-80,-90,-100,-100
,,5\20,5\20,5\20,,,,,,,,,,5\20,5\20,,,,
,,,,,,,,,,5\20,5\20,5\20,,,,,5\20,5\20,5\20
15\10,15\10,100\25,100\25,100\25,75\50,75\50,100\25,100\25,100\25,15\10,15\10,15\10,100\25,100\25,100\25,100\25,15\10,15\10,15\10");

    public static readonly AttackGroup AttackGroupC = new AttackGroup(@"90,100,90,-40,-60,-40,90,80,70,-40,-60,-40,90,100,100,80,40
90\35,100\25,90\35,,on,,90\35,100\25,90\35,,on,,90\35,100\25,110\15,90\35,75\50
,,,10\15,,10\15,,,,10\15,,10\15,,,,,
,5\20,,5\20,10\15,5\20,,5\20,,5\20,10\15,5\20,,5\20,,,
-100,-100,-90,-80,75,75,-100,-100,-90,-80,75,75,-100,-100,-90,-80,-70
75\50,50\75,75\50,50\75,115\10,115\10,75\50,50\75,75\50,50\75,115\10,115\10,100\75,75\50,50\75,25\100,25\100
,,,,,,,,,,,,,,,,
5\20,,10\15,,,,5\20,,10\15,,,,,,,5\20,5\20");

    public static readonly AttackGroup AttackGroupD = new AttackGroup(@"75,75,,80,80,,25,90,100,100,,25,80,80,,25,75,75
,,,,,,,,,,,,,,,,,
100\25,100\25,,75\50,75\50,on,on,15\10,15\10,15\10,,,75\50,75\50,on,on,100\25,100\25
100\25,100\25,on,75\50,75\50,,,15\10,15\10,15\10,on,on,75\50,75\50,,,100\25,100\25
50,-25,-35,-45,-55,-75,-85,-95,-100,-100,-100,-95,-85,25,45,65,85,100
,,,,,,,,,,,,,,,,,
,75\50,75\50,100\25,100\25,75\50,75\50,20\5,15\10,10\15,15\10,20\5,,on,,on,,on
,100\25,100\25,75\50,75\50,100\25,100\25,5\20,10\15,15\10,10\15,5\20,on,,on,,on,");

    public static readonly AttackGroup AttackGroupE = new AttackGroup(@"100,100,90,90,80,80,70,60,50,40,30,-45,-65,-100,-100,-90,-75,-55
20\5,20\5,20\5,15\10,15\10,15\10,10\15,10\15,10\15,5\20,5\20,on,75\50,on,100\25,on,75\50,on
100\25,100\25,100\25,75\50,75\50,75\50,50\75,50\75,50\75,25\100,25\100,5\20,on,15\10,on,10\15,on,5\20
,,,,,,,,,,,,,,,,,
100,90,80,,80,,100,90,80,,80,,,100,100,90,80,70
100\25,80\45,60\65,10\15,10\15,10\15,100\25,80\45,60\65,20\5,20\5,20\5,20\5,on,,on,,on
100\25,80\45,60\65,5\20,5\20,5\20,100\25,80\45,60\65,10\15,10\15,10\15,10\15,on,,on,,on
,,,,,,,,,,,,,,,,,");

    public static readonly AttackGroup AttackGroupF = new AttackGroup(@"90,80,50,50,-100,-100,-100,-90,-80,-70,,-50,,-70,,-50,,-70
on,,on,,on,10\15,on,10\15,on,10\15,,100\25,,100\25,85\40,100\25,,100\25
,,,,,,,,,,,,,,,,,
on,,on,,10\15,on,10\15,on,10\15,on,,85\40,100\25,85\40,,85\40,100\25,85\40
-100,-100,,,100,100,100,90,80,70,60,50,,50,75,,,50
on,,on,,15\10,15\10,15\10,3\22,3\22,3\22,110\15,100\25,90\35,80\45,70\55,60\65,50\75,40\85
,,,,,,,,,,,,,,,,,
on,5\20,on,5\20,15\10,15\10,15\10,3\22,3\22,3\22,110\15,100\25,90\35,80\45,70\55,60\65,50\75,40\85");

    public static readonly AttackGroup AttackGroupG = new AttackGroup(@"50,50,60,75,75,75,75,-30,-40,-30,50,50,60,90,100,100,100,100
on,,,on,,,on,,,15\10,10\15,15\10,100\25,100\25,75\50,75\50,,100\25
,on,,,on,,,on,,15\10,10\15,15\10,100\25,100\25,75\50,75\50,,75\50
,,on,,,on,,,on,15\10,10\15,15\10,100\25,100\25,75\50,75\50,,50\75
-50,-50,-60,-75,-75,-75,-75,30,40,30,-50,-50,-60,-90,-100,-100,-100,-100
25\100,25\100,on,25\100,25\100,,25\100,25\100,on,on,on,on,on,,on,,,on
50\75,100\25,,50\75,100\25,,50\75,100\25,100\25,100\25,100\25,100\25,on,,on,,on,
50\75,100\25,,50\75,100\25,,50\75,100\25,75\50,75\50,100\25,100\25,,on,,on,,on");

    public static readonly AttackGroup AttackGroupH = new AttackGroup(@"50,50,90,100,-50,-50,90,90,-40,-40,80,90,100,80,90,100,80,90,100
95\30,95\30,95\30,20\5,,5\20,on,20\5,5\20,20\5,,5\20,on,20\5,5\20,100\25,90\35,80\45,80\45
85\40,85\40,85\40,5\20,on,20\5,5\20,20\5,,5\20,on,20\5,5\20,20\5,,100\25,90\35,80\45,80\45
75\50,75\50,75\50,20\5,5\20,20\5,,5\20,on,20\5,5\20,20\5,,5\20,on,100\25,90\35,80\45,80\45
-50,-50,-90,-100,50,50,-90,-90,40,40,-80,-90,-100,-80,-90,-100,-80,-90,-100
,on,on,on,50\75,50\75,20\5,20\5,15\10,15\10,10\15,25\100,25\100,50\75,50\75,75\50,75\50,100\25,100\25
on,on,50\75,50\75,,on,20\5,20\5,15\10,15\10,10\15,50\75,50\75,75\50,75\50,100\25,100\25,25\100,25\100
50\75,50\75,,on,on,on,20\5,20\5,15\10,15\10,10\15,100\25,100\25,25\100,25\100,50\75,50\75,75\50,75\50");

    #endregion

    /// <summary>
    /// Static fields initialize in the order they are written. The eight groups above are already
    /// built when this array is filled, so moving the array above them would fill it with nulls.
    /// </summary>
    public static readonly AttackGroup[] AttackGroups = new []
    {
        AttackGroupA,
        AttackGroupB,
        AttackGroupC,
        AttackGroupD,
        AttackGroupE,
        AttackGroupF,
        AttackGroupG,
        AttackGroupH
    };
}
