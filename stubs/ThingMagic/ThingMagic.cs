// Stands in for the ThingMagic Mercury API and its networked RFID reader (namespace ThingMagic), with
// only the members the locker tag reader (010 TagReader) uses. The reader is a device reached at
// the address the code gives: Reader.Create("tmr://<host>[:<port>]") and Connect() open a TCP
// connection to <host> (port 5084 when the URI names none); when nothing listens there, Connect
// throws a ReaderException as a real connect failure does. Runs point the reader address at
// 127.0.0.1, where a small fake reader answers.
//
// Line protocol (ASCII, one line per command or answer, '\n'-terminated; the client speaks first):
//   GET <param>                        -> OK <value>   | ERR <message>
//   SET <param> <value>                -> OK           | ERR <message>
//   READ <ms> [<antenna>,<antenna>...] -> zero or more "<epc> <readcount> <rssi>" lines, then END
//                                         (or ERR <message>); no antenna list: all antennas
// <param> is a parameter path such as /reader/region/id or /reader/gen2/session. Values: enum
// members by name (a number is accepted too), integers in decimal, lists comma-separated without
// spaces (an empty list is an empty value), anything else as text. The read plan
// (/reader/read/plan) is kept by the client and not sent: each READ carries the plan's antennas.
// Closing the connection ends the session.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace ThingMagic
{
    public class ReaderException : Exception
    {
        public ReaderException(string message)
            : base(message)
        {
        }

        public ReaderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The reader reports no region it supports.
    /// </summary>
    public class FAULT_INVALID_REGION_Exception : ReaderException
    {
        public FAULT_INVALID_REGION_Exception()
            : base("Invalid region")
        {
        }
    }

    public enum TagProtocol
    {
        GEN2
    }

    /// <summary>
    /// Selects which tags a read plan reports; callers pass none.
    /// </summary>
    public abstract class TagFilter
    {
    }

    public abstract class ReadPlan
    {
        internal abstract IEnumerable<int> Antennas { get; }
    }

    /// <summary>
    /// Reads on the given antennas. The protocol, filter and weight are accepted as callers pass
    /// them; the stand-in's reader reads Gen2 tags unfiltered on every listed antenna.
    /// </summary>
    public class SimpleReadPlan : ReadPlan
    {
        private readonly int[] mAntennas;

        public SimpleReadPlan(ICollection<int> antennaList, TagProtocol protocol, TagFilter filter, int weight)
        {
            mAntennas = antennaList.ToArray();
        }

        internal override IEnumerable<int> Antennas => mAntennas;
    }

    public class MultiReadPlan : ReadPlan
    {
        private readonly ReadPlan[] mPlans;

        public MultiReadPlan(ICollection<ReadPlan> plans)
        {
            mPlans = plans.ToArray();
        }

        internal override IEnumerable<int> Antennas => mPlans.SelectMany(p => p.Antennas).Distinct();
    }

    public static class Gen2
    {
        public enum Session
        {
            S1
        }

        public enum Tari
        {
            TARI_25US
        }

        public enum LinkFrequency
        {
            LINK250KHZ
        }

        public enum TagEncoding
        {
            M4
        }

        public enum Target
        {
            A
        }

        /// <summary>
        /// Lets the reader choose the Gen2 Q value itself.
        /// </summary>
        public class DynamicQ
        {
            public override string ToString()
            {
                return "DynamicQ";
            }
        }
    }

    public class TagReadData
    {
        internal TagReadData(string epc, int readCount, int rssi)
        {
            EpcString = epc;
            ReadCount = readCount;
            Rssi = rssi;
        }

        public string EpcString { get; }
        public int ReadCount { get; }
        public int Rssi { get; }
    }

    public class Reader : IDisposable
    {
        public enum Region
        {
            UNSPEC,
            NA,
            EU
        }

        private const int DefaultPort = 5084;
        private const int AnswerTimeoutMs = 5000;
        private const string ReadPlanParam = "/reader/read/plan";

        // Types of the values GET answers with, for the parameters whose type callers rely on;
        // any other parameter is returned as text.
        private static readonly Dictionary<string, Type> ParamTypes = new Dictionary<string, Type>
        {
            { "/reader/region/id", typeof(Region) },
            { "/reader/region/supportedRegions", typeof(Region[]) },
            { "/reader/antenna/connectedPortList", typeof(int[]) },
            { "/reader/radio/readPower", typeof(int) },
            { "/reader/gen2/blf", typeof(Gen2.LinkFrequency) },
            { "/reader/gen2/session", typeof(Gen2.Session) },
            { "/reader/gen2/target", typeof(Gen2.Target) },
            { "/reader/gen2/tagencoding", typeof(Gen2.TagEncoding) },
            { "/reader/gen2/tari", typeof(Gen2.Tari) },
        };

        private readonly string mHost;
        private readonly int mPort;
        private readonly object mLock = new object();
        private TcpClient mClient;
        private StreamReader mIn;
        private StreamWriter mOut;
        private ReadPlan mReadPlan;

        private Reader(string host, int port)
        {
            mHost = host;
            mPort = port;
        }

        /// <summary>
        /// A reader for "tmr://host[:port]"; it is reached only on Connect.
        /// </summary>
        public static Reader Create(string uriString)
        {
            Uri uri;
            if (!Uri.TryCreate(uriString, UriKind.Absolute, out uri) || uri.Scheme != "tmr" || string.IsNullOrEmpty(uri.Host))
            {
                throw new ReaderException($"Unsupported reader URI {uriString}");
            }
            return new Reader(uri.Host, uri.Port > 0 ? uri.Port : DefaultPort);
        }

        public void Connect()
        {
            lock (mLock)
            {
                Destroy();
                try
                {
                    mClient = new TcpClient();
                    mClient.Connect(mHost, mPort);
                    mClient.ReceiveTimeout = AnswerTimeoutMs;
                    NetworkStream stream = mClient.GetStream();
                    mIn = new StreamReader(stream, Encoding.ASCII);
                    mOut = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\n", AutoFlush = true };
                }
                catch (Exception e)
                {
                    Destroy();
                    throw new ReaderException($"Could not connect to reader at {mHost}:{mPort}", e);
                }
            }
        }

        public object ParamGet(string name)
        {
            if (name == ReadPlanParam)
            {
                return mReadPlan;
            }

            string value = ExpectOk(Command($"GET {name}"));
            Type type;
            if (!ParamTypes.TryGetValue(name, out type))
            {
                return value;
            }
            try
            {
                return Parse(type, value);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                throw new ReaderException($"Bad value for {name}: {value}", e);
            }
        }

        public void ParamSet(string name, object value)
        {
            if (name == ReadPlanParam)
            {
                ReadPlan plan = value as ReadPlan;
                if (plan == null)
                {
                    throw new ReaderException("The read plan must be a ReadPlan");
                }
                mReadPlan = plan;
                return;
            }

            ExpectOk(Command($"SET {name} {Format(value)}"));
        }

        /// <summary>
        /// Reads tags for the given time on the read plan's antennas.
        /// </summary>
        public TagReadData[] Read(int milliseconds)
        {
            string command = $"READ {milliseconds}";
            if (mReadPlan != null)
            {
                command += " " + string.Join(",", mReadPlan.Antennas);
            }

            lock (mLock)
            {
                List<TagReadData> tags = new List<TagReadData>();
                Send(command, milliseconds + AnswerTimeoutMs);
                while (true)
                {
                    string line = ReceiveLine();
                    if (line == "END")
                    {
                        return tags.ToArray();
                    }
                    if (line.StartsWith("ERR"))
                    {
                        throw new ReaderException(line.Substring(3).Trim());
                    }

                    string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    int readCount, rssi;
                    if (fields.Length != 3
                        || !int.TryParse(fields[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out readCount)
                        || !int.TryParse(fields[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out rssi))
                    {
                        throw new ReaderException($"Bad tag line from reader: {line}");
                    }
                    tags.Add(new TagReadData(fields[0], readCount, rssi));
                }
            }
        }

        /// <summary>
        /// Closes the connection to the reader.
        /// </summary>
        public void Destroy()
        {
            lock (mLock)
            {
                mIn?.Dispose();
                mOut = null;
                mIn = null;
                mClient?.Close();
                mClient = null;
            }
        }

        public void Dispose()
        {
            Destroy();
        }

        private string Command(string command)
        {
            lock (mLock)
            {
                Send(command, AnswerTimeoutMs);
                return ReceiveLine();
            }
        }

        private void Send(string command, int answerTimeoutMs)
        {
            if (mClient == null)
            {
                throw new ReaderException("Reader is not connected");
            }
            try
            {
                mClient.ReceiveTimeout = answerTimeoutMs;
                mOut.WriteLine(command);
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
                throw new ReaderException("Lost connection to reader", e);
            }
        }

        private string ReceiveLine()
        {
            string line;
            try
            {
                line = mIn.ReadLine();
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
                throw new ReaderException("Lost connection to reader", e);
            }
            if (line == null)
            {
                throw new ReaderException("Reader closed the connection");
            }
            return line.TrimEnd('\r');
        }

        private static string ExpectOk(string answer)
        {
            if (answer == "OK" || answer.StartsWith("OK "))
            {
                return answer.Length > 3 ? answer.Substring(3) : "";
            }
            if (answer.StartsWith("ERR"))
            {
                throw new ReaderException(answer.Substring(3).Trim());
            }
            throw new ReaderException($"Unexpected answer from reader: {answer}");
        }

        private static string Format(object value)
        {
            if (value is Array array)
            {
                return string.Join(",", array.Cast<object>().Select(Format));
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object Parse(Type type, string text)
        {
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                string[] items = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Array result = Array.CreateInstance(elementType, items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    result.SetValue(Parse(elementType, items[i]), i);
                }
                return result;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text.Trim());
            }
            return Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
        }
    }
}
