// Stands in for a SCPI instrument on the network (no real device is available here). Listens on
// 127.0.0.1; messages end with a newline, units of a message are separated by ';'. It keeps state
// and answers from it, with no scripted answers:
// - a command with arguments stores them under its header (headers compare in SCPI short form,
//   so ":FREQuency:RASTer" and ":FREQ:RAST" are the same); with several arguments the rest is also
//   stored under header + first argument (a selector such as CHAN1 or 'M1.DataOut1');
// - a query returns what was stored under its header (+ its first argument), or 0; a number
//   written with a unit (2.5E9Hz, 0.35V, 50PCT) reads back as the number;
// - IEEE 488.2 definite blocks (#<n><len><bytes>) are accepted and stored, and returned as a block;
// - *IDN? answers the identity given at start, *OPC? 1, *RST forgets the settings, *CLS the errors;
// - Configure sets device data that *RST keeps (e.g. the modules or characterisation it reports);
// - SYST:ERR? answers the next queued error (QueueError), else 0,"No error";
// - option and licence queries (*OPT?, ...:LIC...?) answer nothing: no options, no licences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ScpiDevice
{
    public class ScpiDeviceServer : IDisposable
    {
        private class Unit
        {
            public string Header;
            public List<object> Args = new List<object>();  // string or byte[] (block)
        }

        private readonly string m_Identity;
        private readonly TcpListener m_Listener;
        private readonly List<TcpClient> m_Clients = new List<TcpClient>();
        private readonly Dictionary<string, object> m_Settings = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object> m_Configuration = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Queue<string> m_Errors = new Queue<string>();

        /// <summary>Starts listening on 127.0.0.1:port (0 = any free port, see Port).</summary>
        public ScpiDeviceServer(string identity, int port)
        {
            m_Identity = identity;
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            m_Listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; }
        }

        /// <summary>Queues a device error, e.g. -222,"Data out of range", for SYST:ERR?.</summary>
        public void QueueError(string error)
        {
            lock (m_Settings)
            {
                m_Errors.Enqueue(error);
            }
        }

        /// <summary>Stores device data as the command would, kept by *RST, e.g. ":CHAR1 \"1e9,0.9,0.1\"".</summary>
        public void Configure(string command)
        {
            lock (m_Settings)
            {
                foreach (Unit unit in ReadMessage(new MemoryStream(Latin1(command + "\n"))))
                {
                    Store(m_Configuration, Key(unit.Header), unit.Args);
                    Store(m_Settings, Key(unit.Header), unit.Args);
                }
            }
        }

        public void Dispose()
        {
            m_Listener.Stop();
            lock (m_Clients)
            {
                foreach (TcpClient client in m_Clients)
                {
                    client.Close();
                }
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_Listener.AcceptTcpClient();
                    lock (m_Clients)
                    {
                        m_Clients.Add(client);
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // listener stopped
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    Stream stream = new BufferedStream(client.GetStream());
                    List<Unit> units;
                    while ((units = ReadMessage(stream)) != null)
                    {
                        List<byte> reply = new List<byte>();
                        foreach (Unit unit in units)
                        {
                            object answer = Execute(unit);
                            if (answer == null)
                                continue;
                            if (reply.Count > 0)
                                reply.Add((byte)';');
                            byte[] block = answer as byte[];
                            if (block != null)
                            {
                                reply.AddRange(Latin1("#" + block.Length.ToString().Length + block.Length));
                                reply.AddRange(block);
                            }
                            else
                            {
                                reply.AddRange(Latin1((string)answer));
                            }
                        }
                        if (reply.Count == 0 && !units.Exists(u => u.Header.EndsWith("?")))
                            continue;
                        reply.Add((byte)'\n');
                        stream.Write(reply.ToArray(), 0, reply.Count);
                        stream.Flush();
                    }
                }
            }
            catch (IOException)
            {
                // client gone or server disposed
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private object Execute(Unit unit)
        {
            bool query = unit.Header.EndsWith("?");
            string key = Key(unit.Header.TrimEnd('?'));
            lock (m_Settings)
            {
                if (!query)
                {
                    if (key == "*RST")
                    {
                        m_Settings.Clear();
                        foreach (KeyValuePair<string, object> data in m_Configuration)
                            m_Settings.Add(data.Key, data.Value);
                    }
                    else if (key == "*CLS")
                        m_Errors.Clear();
                    else if (unit.Args.Count > 0)
                        Store(m_Settings, key, unit.Args);
                    return null;
                }
                if (key == "*IDN")
                    return m_Identity;
                if (key == "*OPC")
                    return "1";
                if (key == "*OPT" || Array.IndexOf(key.Split(':'), "LIC") >= 0)
                    return "";
                if (key == "SYST:ERR")
                    return m_Errors.Count > 0 ? m_Errors.Dequeue() : "0,\"No error\"";
                if (unit.Args.Count > 0)
                    key += " " + unit.Args[0];
                object value;
                if (!m_Settings.TryGetValue(key, out value))
                    return "0";
                Match number = Regex.Match(value as string ?? "", @"^([-+]?[0-9.]+(E[-+]?[0-9]+)?)(HZ|V|PCT)$", RegexOptions.IgnoreCase);
                return number.Success ? number.Groups[1].Value : value;
            }
        }

        private static void Store(Dictionary<string, object> settings, string key, List<object> args)
        {
            settings[key] = Value(args, 0);
            if (args.Count > 1)
                settings[key + " " + args[0]] = Value(args, 1);
        }

        /// <summary>A block argument stands for itself; text arguments are joined with ','.</summary>
        private static object Value(List<object> args, int first)
        {
            if (args[args.Count - 1] is byte[])
                return args[args.Count - 1];
            return string.Join(",", args.GetRange(first, args.Count - first));
        }

        /// <summary>":SOURce1:FREQuency" -> "SOUR1:FREQ": each node upper case, cut to four letters,
        /// three when the fourth is a vowel, then its number suffix.</summary>
        private static string Key(string header)
        {
            string[] nodes = header.Trim().TrimStart(':').ToUpperInvariant().Split(':');
            for (int i = 0; i < nodes.Length; i++)
            {
                string node = nodes[i];
                int end = node.Length;
                while (end > 0 && char.IsDigit(node[end - 1]))
                    end--;
                string word = node.Substring(0, Math.Min(end, 4));
                if (word.Length == 4 && "AEIOU".IndexOf(word[3]) >= 0)
                    word = word.Substring(0, 3);
                nodes[i] = word + node.Substring(end);
            }
            return string.Join(":", nodes);
        }

        /// <summary>Reads one newline-terminated message; null when the connection is closed.</summary>
        private static List<Unit> ReadMessage(Stream stream)
        {
            List<Unit> units = new List<Unit>();
            Unit unit = new Unit();
            StringBuilder text = new StringBuilder();
            byte[] block = null;
            char quote = '\0';
            int b;
            while ((b = stream.ReadByte()) != -1)
            {
                char c = (char)b;
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                    text.Append(c);
                }
                else if (c == '\n' || c == ';')
                {
                    if (unit.Header == null)
                        unit.Header = text.ToString().Trim();
                    else if (block != null || text.ToString().Trim().Length > 0)
                        unit.Args.Add(block ?? (object)text.ToString().Trim());
                    if (unit.Header.Length > 0)
                        units.Add(unit);
                    unit = new Unit();
                    text.Length = 0;
                    block = null;
                    if (c == '\n')
                        return units;
                }
                else if (unit.Header == null && char.IsWhiteSpace(c))
                {
                    if (text.Length > 0)
                    {
                        unit.Header = text.ToString();
                        text.Length = 0;
                    }
                }
                else if (unit.Header != null && c == ',')
                {
                    unit.Args.Add(block ?? (object)text.ToString().Trim());
                    text.Length = 0;
                    block = null;
                }
                else if (unit.Header != null && c == '#' && text.ToString().Trim().Length == 0)
                {
                    int digits = stream.ReadByte() - '0';
                    if (digits < 1 || digits > 9)
                    {
                        text.Append(c).Append((char)(digits + '0'));
                        continue;
                    }
                    int length = int.Parse(Encoding.ASCII.GetString(ReadBytes(stream, digits)));
                    block = ReadBytes(stream, length);
                }
                else
                {
                    if (c == '"' || c == '\'')
                        quote = c;
                    text.Append(c);
                }
            }
            return units.Count > 0 ? units : null;
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] bytes = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(bytes, read, count - read);
                if (n == 0)
                    throw new IOException("connection closed inside a block");
            }
            return bytes;
        }

        private static byte[] Latin1(string text)
        {
            return Encoding.GetEncoding(28591).GetBytes(text);
        }
    }
}
