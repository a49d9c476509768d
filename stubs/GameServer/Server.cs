// Stand-in for the game's server, which is not rebuilt here: a small console program on port
// 5848 that speaks the same GNI code as the game and keeps every creature in memory only. It
// answers the keys that src/Client.cs sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using GenericNetplayImplementation;

namespace GameServer
{
    public class Server
    {
        // Capitals and digits, which the game's text entry can type, less I, O, 1 and 0, which
        // read alike on screen.
        const string CODE_LETTERS = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        readonly TcpListener listener;
        // A creature as the game reads it back, kept under its pass (as text), and its CODE's pass.
        readonly Dictionary<string, byte[]> creatures = new Dictionary<string, byte[]>();
        readonly Dictionary<string, string> passOfCode = new Dictionary<string, string>();
        readonly HashSet<string> givenCodes = new HashSet<string>();
        readonly Dictionary<string, HashSet<string>> evolvedFrom = new Dictionary<string, HashSet<string>>();
        readonly Dictionary<string, Player> hosts = new Dictionary<string, Player>();

        public Server(int port)
        {
            listener = new TcpListener(IPAddress.Any, port);
        }

        public static void Main(string[] args)
        {
            new Server(5848).Start();
            Console.WriteLine("Game server stand-in listening on port 5848. Press Ctrl+C to stop.");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Thread accept = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch (SocketException) { return; }
                    catch (ObjectDisposedException) { return; }
                    new Player(this, client);
                }
            });
            accept.IsBackground = true;
            accept.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        /// <summary>
        /// One connected game.
        /// </summary>
        class Player : GNIClient
        {
            readonly Server server;
            string pass;
            string code;
            Player opponent;

            public Player(Server server, TcpClient client)
            {
                this.server = server;
                tcpClient = client;
                AutoPoll();
            }

            void Send(Player to, GNIData data)
            {
                // A player that went away takes nothing more; the others play on.
                try { SendSignal(to.tcpClient, data); }
                catch (Exception e) when (e is System.IO.IOException || e is InvalidOperationException || e is ObjectDisposedException) { }
            }

            void Send(Player to, string key, byte[] bytes)
            {
                GNIData data = new GNIData(key, 0);
                data.valueType = GNIDataType.ByteArray;
                data.valueBytes = bytes;
                Send(to, data);
            }

            public override void OnDataReceived(GNIData data, uint source = 0)
            {
                lock (server)
                {
                    Handle(data);
                }
            }

            void Handle(GNIData data)
            {
                switch (data.keyString)
                {
                    case "getcode":
                        string newCode;
                        do
                        {
                            newCode = new string(Enumerable.Range(0, 6).Select(i => CODE_LETTERS[RandomNumberGenerator.GetInt32(CODE_LETTERS.Length)]).ToArray());
                        } while (!server.givenCodes.Add(newCode));
                        Send(this, new GNIData("freecode", newCode));
                        break;
                    case "getpass":
                        Send(this, "freepass", RandomNumberGenerator.GetBytes(16));
                        break;
                    case "serialize":
                        Store(data.valueBytes);
                        break;
                    case "enterpass":
                        string asked = Convert.ToHexString(data.valueBytes);
                        if (server.creatures.TryGetValue(asked, out byte[] mine))
                        {
                            pass = asked;
                            code = CodeOf(mine);
                            Send(this, "yourcreature", mine);
                        }
                        else
                            Send(this, new GNIData("donothave", 0));
                        break;
                    case "entercode":
                        if (server.passOfCode.TryGetValue(data.valueString, out string owner))
                        {
                            if (data.valueString != code && !EvolvedFrom().Contains(data.valueString))
                                Send(this, new GNIData("mayevolve", 0));
                            Send(this, "thatcreature", server.creatures[owner]);
                        }
                        else
                            Send(this, new GNIData("donotexist", 0));
                        break;
                    case "evolvedfrom":
                        EvolvedFrom().Add(data.valueString);
                        break;
                    case "randombattle":
                        List<string> others = server.passOfCode.Where(c => c.Key != code).Select(c => c.Value).ToList();
                        string enemy = others.Count > 0 ? others[RandomNumberGenerator.GetInt32(others.Count)] : pass;
                        Send(this, "randomenemy", server.creatures[enemy]);
                        break;
                    case "starthosting":
                        server.hosts[code] = this;
                        break;
                    case "stophosting":
                        server.hosts.Remove(code);
                        break;
                    case "joingame":
                        if (server.hosts.Remove(data.valueString, out Player host))
                        {
                            opponent = host;
                            host.opponent = this;
                            Send(host, "yourenemy", server.creatures[pass]);
                            Send(this, "yourenemy", server.creatures[host.pass]);
                        }
                        else
                            Send(this, new GNIData("nosuchgame", 0));
                        break;
                    case "mymove":
                        Send(opponent, new GNIData("hismove", data.valueInt));
                        break;
                    case "endofturn":
                        Send(opponent, new GNIData("taketurn", 0));
                        break;
                    default:
                        if (data.keyString.StartsWith("OB"))
                            Send(opponent, data);
                        break;
                }
            }

            HashSet<string> EvolvedFrom()
            {
                // A connection that has no creature yet keeps its list under "".
                string key = pass ?? "";
                if (!server.evolvedFrom.TryGetValue(key, out HashSet<string> codes))
                    server.evolvedFrom[key] = codes = new HashSet<string>();
                return codes;
            }

            /// <summary>
            /// Creature.Serialize gives: version, pass length, name, code and owner lengths, move
            /// count, two bytes of trait count, the pass, then the rest. The game reads it back
            /// without the pass length and the pass.
            /// </summary>
            void Store(byte[] bytes)
            {
                int passLength = bytes[1];
                pass = Convert.ToHexString(bytes, 8, passLength);
                byte[] stored = bytes.Take(1).Concat(bytes.Skip(2).Take(6)).Concat(bytes.Skip(8 + passLength)).ToArray();
                code = CodeOf(stored);
                server.creatures[pass] = stored;
                server.passOfCode[code] = pass;
            }

            static string CodeOf(byte[] stored)
            {
                return Encoding.ASCII.GetString(stored, 7 + stored[1], stored[2]);
            }
        }
    }
}
