// Stand-in for the GenericNetplayImplementation library, which no package registry serves:
// a small working replacement written from the game's calls. Keyed values (GNIData) travel
// over real TCP; the wire format is in GNIData.Write and GNIData.Read, used by both ends.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace GenericNetplayImplementation
{
    public enum GNIDataType
    {
        Int,
        String,
        ByteArray
    }

    /// <summary>
    /// One keyed value: the key, then an int, a string or bytes, as valueType says.
    /// </summary>
    public class GNIData
    {
        public string keyString;
        public GNIDataType valueType;
        public int valueInt;
        public string valueString = "";
        public byte[] valueBytes = new byte[0];

        public GNIData(string key, int value)
        {
            keyString = key;
            valueType = GNIDataType.Int;
            valueInt = value;
        }

        public GNIData(string key, string value)
        {
            keyString = key;
            valueType = GNIDataType.String;
            valueString = value;
        }

        // Wire format: key, type byte, then an int32, a string, or an int32 length and the bytes.
        internal void Write(BinaryWriter writer)
        {
            writer.Write(keyString);
            writer.Write((byte)valueType);
            switch (valueType)
            {
                case GNIDataType.Int: writer.Write(valueInt); break;
                case GNIDataType.String: writer.Write(valueString); break;
                case GNIDataType.ByteArray: writer.Write(valueBytes.Length); writer.Write(valueBytes); break;
            }
        }

        internal static GNIData Read(BinaryReader reader)
        {
            GNIData data = new GNIData(reader.ReadString(), 0);
            data.valueType = (GNIDataType)reader.ReadByte();
            switch (data.valueType)
            {
                case GNIDataType.Int: data.valueInt = reader.ReadInt32(); break;
                case GNIDataType.String: data.valueString = reader.ReadString(); break;
                case GNIDataType.ByteArray: data.valueBytes = reader.ReadBytes(reader.ReadInt32()); break;
            }
            return data;
        }
    }

    /// <summary>
    /// One end of a connection: sends GNIData and, once AutoPoll runs, hands each GNIData that
    /// arrives to OnDataReceived on a background thread.
    /// </summary>
    public class GNIClient
    {
        public TcpClient tcpClient;

        /// <summary>
        /// Connects at once; throws when nothing answers at host and port.
        /// </summary>
        public void StartClient(string host, int port)
        {
            tcpClient = new TcpClient(host, port);
            tcpClient.NoDelay = true;
        }

        public void AutoPoll()
        {
            Thread poll = new Thread(() =>
            {
                BinaryReader reader = new BinaryReader(tcpClient.GetStream());
                while (true)
                {
                    GNIData data;
                    try { data = GNIData.Read(reader); }
                    catch (Exception e) when (e is IOException || e is ObjectDisposedException) { return; }
                    OnDataReceived(data);
                }
            });
            poll.IsBackground = true;
            poll.Start();
        }

        /// <summary>
        /// Each value goes out whole; sends to one connection from several threads take turns.
        /// </summary>
        public void SendSignal(TcpClient client, GNIData data)
        {
            MemoryStream buffer = new MemoryStream();
            data.Write(new BinaryWriter(buffer));
            lock (client)
            {
                client.GetStream().Write(buffer.GetBuffer(), 0, (int)buffer.Length);
            }
        }

        public virtual void OnDataReceived(GNIData data, uint source = 0)
        {
        }
    }
}
