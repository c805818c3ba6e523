// Stand-in part (not part of VALNEVIO): a bus of simulated devices behind one
// pseudo-terminal. socat makes the pty and runs this program on its other end
// (see stubs/start.sh); VALNEVIO talks to it through System.IO.Ports as to a real port.
//
//   mono DeviceStandIn.exe --pty PORT [--data DIR] [--firmware FILE] MODEL:ADDRESS[:KEY=VALUE...]...
//
// Each model's commands and answers are seeded from DIR/MODEL.txt:
//   KEY<TAB>VALUE    the answer to the query KEY (RET?, RF_, SBO?1 ...); a set (AMP=0, RF_OFF,
//                    SBO=1,02.00) changes it. \r stands for char 13, {KEY} for another answer,
//                    {#KEY} for the number of entries in the log KEY.
//   do CMD           a command that is only acknowledged (buttons)
//   log KEY ENTRY    an entry of the log that the query KEY reads one by one
//   rewind CMD       CMD restarts every log;  clear CMD KEY: CMD empties the log KEY
//   address KEY, baud KEY, format KEY: the answers that hold those settings
//   switch CMD KEY   a command starting with CMD puts this device online, as a redundant pair's
//                    switch does: KEY becomes 1 here and 0 on the other devices of its model
// The device hears a request only at its own baud rate and port format, as the pty is set.
// With --firmware, a bare "U" starts boot mode and the uploaded image is written to FILE,
// in 135-byte blocks; a shorter last block ends when the sender pauses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

class SimDevice
{
    public string Model;
    Dictionary<string, string> store = new Dictionary<string, string>();
    HashSet<string> actions = new HashSet<string>();
    HashSet<string> rewinds = new HashSet<string>();
    Dictionary<string, string> clears = new Dictionary<string, string>();
    Dictionary<string, List<string>> logs = new Dictionary<string, List<string>>();
    Dictionary<string, int> logPos = new Dictionary<string, int>();
    string addressKey, baudKey, formatKey, switchCmd, switchKey;
    public static List<SimDevice> Bus = new List<SimDevice>();

    public SimDevice(string dataDir, string spec)
    {
        string[] parts = spec.Split(':');
        Model = parts[0];
        foreach (string line in File.ReadAllLines(Path.Combine(dataDir, Model + ".txt")))
        {
            if (line.Trim() == "" || line.StartsWith("#")) continue;
            string[] words = line.Split(new char[] { ' ' }, 3);
            switch (words[0])
            {
                case "do": actions.Add(words[1]); break;
                case "rewind": rewinds.Add(words[1]); break;
                case "clear": clears[words[1]] = words[2]; break;
                case "address": addressKey = words[1]; break;
                case "baud": baudKey = words[1]; break;
                case "format": formatKey = words[1]; break;
                case "switch": switchCmd = words[1]; switchKey = words[2]; break;
                case "log":
                    if (!logs.ContainsKey(words[1])) logs[words[1]] = new List<string>();
                    logs[words[1]].Add(words[2].Replace("\\r", "\r"));
                    break;
                default:
                    string[] kv = line.Split('\t');
                    store[kv[0]] = kv.Length > 1 ? kv[1].Replace("\\r", "\r") : "";
                    break;
            }
        }
        store[addressKey] = parts[1];
        for (int i = 2; i < parts.Length; i++)
        {
            int eq = parts[i].IndexOf('=');
            store[parts[i].Substring(0, eq)] = parts[i].Substring(eq + 1).Replace("\\r", "\r");
        }
    }

    public int Address { get { return Number(store[addressKey]); } }

    public int Baud
    {
        get
        {
            string baud = store[baudKey];
            if (baud == "19K2") return 19200;
            if (baud == "38K4") return 38400;
            return Number(baud);
        }
    }

    public int Format
    {
        get { return formatKey == null ? 0 : Array.IndexOf(new string[] { "NO", "EV", "OD" }, store[formatKey]); }
    }

    public static int Number(string text)
    {
        int value;
        return int.TryParse(text.Trim(), out value) ? value : -1;
    }

    string Render(string value)
    {
        foreach (KeyValuePair<string, List<string>> log in logs)
            value = value.Replace("{#" + log.Key + "}", log.Value.Count.ToString());
        foreach (KeyValuePair<string, string> item in store)
            value = value.Replace("{" + item.Key + "}", item.Value);
        return value;
    }

    // Returns the answer line to the command, without its line end.
    public string Handle(string address, string command)
    {
        int sep = command.IndexOfAny(new char[] { '?', '=', '_' });
        if (sep < 0) return ">" + address + "/" + command + "!";
        string name = command.Substring(0, sep), arg = command.Substring(sep + 1);
        char kind = command[sep];
        string head = ">" + address + "/" + name + (kind == '_' ? "_" : "=");
        string key = name + (kind == '_' ? "_" : "?");

        if (rewinds.Contains(command))
        {
            logPos.Clear();
            return head;
        }
        if (clears.ContainsKey(command))
        {
            logs[clears[command]].Clear();
            logPos.Remove(clears[command]);
            return head;
        }
        if (actions.Contains(command)) return head;
        if (switchCmd != null && command.StartsWith(switchCmd))
        {
            foreach (SimDevice device in Bus)
                if (device.Model == Model) device.store[switchKey] = device == this ? "1" : "0";
            return head;
        }

        if (kind == '?' || (kind == '_' && arg == ""))
        {
            if (kind == '?') key += arg;
            if (logs.ContainsKey(key))
            {
                int pos = logPos.ContainsKey(key) ? logPos[key] : 0;
                if (pos < logs[key].Count)
                {
                    logPos[key] = pos + 1;
                    return head + logs[key][pos];
                }
                logPos.Remove(key);
                return kind == '?' ? ">" + address + "/" + name + "*" : head + "NONE";
            }
            if (store.ContainsKey(key)) return head + Render(store[key]);
            return ">" + address + "/" + name + "!";
        }

        int comma = arg.IndexOf(',');
        if (kind == '=' && comma >= 0)
        {
            key += arg.Substring(0, comma);
            arg = arg.Substring(comma + 1);
        }
        if (!store.ContainsKey(key)) return ">" + address + "/" + name + "!";
        store[key] = arg;
        return kind == '_' ? head + arg : head;
    }
}

class DeviceStandIn
{
    [DllImport("libc", SetLastError = true)]
    static extern int open(string path, int flags);
    [DllImport("libc")]
    static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc")]
    static extern uint cfgetospeed(byte[] termios);

    const int O_RDWR = 2, O_NOCTTY = 0x100, CSTOPB = 0x40, PARODD = 0x200;
    static readonly Dictionary<uint, int> speeds = new Dictionary<uint, int> {
        { 7, 300 }, { 8, 600 }, { 9, 1200 }, { 11, 2400 }, { 12, 4800 }, { 13, 9600 }, { 14, 19200 }, { 15, 38400 } };

    static int ptyFd = -1;
    static Stream output;

    // The baud rate and port format (0 = 8N1, 1 = 7E2, 2 = 7O2) that the program set on the port.
    static void PortSettings(out int baud, out int format)
    {
        byte[] termios = new byte[64];
        tcgetattr(ptyFd, termios);
        uint speed = cfgetospeed(termios);
        baud = speeds.ContainsKey(speed) ? speeds[speed] : 0;
        // a pty keeps 8 data bits and no parity, but keeps the stop bits and the odd flag
        int cflag = BitConverter.ToInt32(termios, 8);
        format = (cflag & CSTOPB) == 0 ? 0 : ((cflag & PARODD) == 0 ? 1 : 2);
    }

    static void Send(string line)
    {
        byte[] data = Encoding.ASCII.GetBytes(line + "\r\n");
        output.Write(data, 0, data.Length);
        output.Flush();
    }

    static void Main(string[] args)
    {
        string pty = null, firmware = null;
        string dataDir = Path.Combine(Path.GetDirectoryName(typeof(DeviceStandIn).Assembly.Location), "..", "devices");
        List<SimDevice> devices = SimDevice.Bus;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--pty") pty = args[++i];
            else if (args[i] == "--data") dataDir = args[++i];
            else if (args[i] == "--firmware") firmware = args[++i];
            else devices.Add(new SimDevice(dataDir, args[i]));
        }
        // Holding the far end open keeps socat up while VALNEVIO closes the port, and shows its settings.
        for (int tries = 0; ptyFd < 0 && tries < 50; tries++)
        {
            ptyFd = open(pty, O_RDWR | O_NOCTTY);
            if (ptyFd < 0) System.Threading.Thread.Sleep(100);
        }

        Stream input = Console.OpenStandardInput();
        output = Console.OpenStandardOutput();
        StringBuilder frame = null, loose = new StringBuilder();
        List<byte> block = null;
        byte[] buffer = new byte[4096];
        int count;
        while (true)
        {
            System.Threading.Tasks.Task<int> reading = input.ReadAsync(buffer, 0, buffer.Length);
            if (block != null && block.Count > 0 && !reading.Wait(300))
            {
                using (FileStream image = new FileStream(firmware, FileMode.Append))
                    image.Write(block.ToArray(), 0, block.Count);
                block.Clear();
                Send("SEND BLOCK");
            }
            if ((count = reading.Result) <= 0) break;
            if (block != null)
            {
                // boot mode: 135-byte blocks until "UPLOAD DONE"
                for (int i = 0; i < count; i++) block.Add(buffer[i]);
                if (Encoding.ASCII.GetString(block.ToArray()) == "UPLOAD DONE\r")
                {
                    block = null;
                    Send("UPLOAD DONE. CHECKSUM OK");
                }
                else if (block.Count >= 135)
                {
                    using (FileStream image = new FileStream(firmware, FileMode.Append))
                        image.Write(block.ToArray(), 0, 135);
                    block.RemoveRange(0, 135);
                    Send("SEND BLOCK");
                }
                continue;
            }
            for (int i = 0; i < count; i++)
            {
                char c = (char)buffer[i];
                if (c == '<')
                    frame = new StringBuilder();
                else if (frame != null && c == '\n')
                {
                    string request = frame.ToString().TrimEnd('\r');
                    frame = null;
                    int slash = request.IndexOf('/');
                    if (slash < 0) continue;
                    int address = SimDevice.Number(request.Substring(0, slash));
                    int baud, format;
                    PortSettings(out baud, out format);
                    foreach (SimDevice device in devices)
                    {
                        if (device.Baud != baud || device.Format != format) continue;
                        if (address == 0)
                            device.Handle(request.Substring(0, slash), request.Substring(slash + 1));
                        else if (device.Address == address)
                        {
                            Send(device.Handle(request.Substring(0, slash), request.Substring(slash + 1)));
                            break;
                        }
                    }
                }
                else if (frame != null)
                    frame.Append(c);
                else if (firmware != null && c == 'U' && loose.Length == 0)
                    Send("READY");
                else if (c == '\r' || c == '\n')
                {
                    if (firmware != null && loose.ToString() == "GO")
                    {
                        File.WriteAllBytes(firmware, new byte[0]);
                        block = new List<byte>();
                        Send("SEND BLOCK");
                    }
                    loose.Length = 0;
                }
                else
                    loose.Append(c);
            }
        }
    }
}
