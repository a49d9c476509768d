using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DIGIEVO;
using GameServer;
using GenericNetplayImplementation;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The one real Game1 of the test run, against the server stand-in on 127.0.0.1; the first
    /// frame runs LoadContent, which connects and registers.
    /// </summary>
    public static class TestGame
    {
        public static Server server;
        static Game1 game;

        public static void Ensure()
        {
            if (game != null) return;
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1");
            server = new Server(5848);
            server.Start();
            File.Delete("accessfile");
            game = new Game1();
            game.RunOneFrame();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) game.RunOneFrame();
        }

        /// <summary>
        /// A first start with a new creature, named, on the main menu.
        /// </summary>
        public static void StartNew(string name = "TESTER")
        {
            Ensure();
            if (Main.currentMenu == Main.Menus.Combat)
            {
                // A battle that a test left open is left as a player leaves a finished one.
                Combat.combatFullyOver = true;
                Combat.Confirm();
            }
            File.Delete("accessfile");
            Main.StartGame();
            Input.enteredText = name;
            Menu.Confirm();
            Assert.Equal(Main.Menus.Main, Main.currentMenu);
        }

        static Peer observer;

        /// <summary>
        /// Waits until the server holds the player's creature as the check wants it.
        /// </summary>
        public static Creature WaitStored(Func<Creature, bool> check)
        {
            observer = observer ?? new Peer();
            Creature stored = null;
            WaitFor(() => (stored = observer.Lookup(Main.creature.code)) != null && check(stored));
            return stored;
        }

        /// <summary>
        /// Returns once the server has handled all that the game sent it.
        /// </summary>
        public static void SyncGame()
        {
            Menu.creatureRequestStatus = -1;
            Main.AskCreature(Main.creature.code);
            WaitFor(() => Menu.creatureRequestStatus != -1);
        }

        /// <summary>
        /// Starts the game again in the same folder.
        /// </summary>
        public static void Restart()
        {
            SyncGame();
            Main.StartGame();
        }

        /// <summary>
        /// Runs a call while the server on 5848 takes connections and never answers; false if
        /// the call has not come back in 20 seconds.
        /// </summary>
        public static bool ReturnsWithoutAnswer(ThreadStart call)
        {
            server.Stop();
            TcpListener silent = new TcpListener(IPAddress.Loopback, 5848);
            silent.Start();
            Client client = Main.client;
            try
            {
                Thread thread = new Thread(call) { IsBackground = true };
                thread.Start();
                return thread.Join(20000);
            }
            finally
            {
                Main.client = client;
                silent.Stop();
                server.Start();
            }
        }

        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 1500 && !condition(); i++) Thread.Sleep(10);
            Assert.True(condition());
        }

        /// <summary>
        /// Plays the battle on screen to its end, always with the first move that has PP left,
        /// then leaves it. The battle is rigged so that the player wins.
        /// </summary>
        public static void FightToEnd()
        {
            Main.creature.HP = 10000;
            Combat.enemy.HP = 1;
            Combat.enemy.DEF = 0;
            Combat.enemy.SPC = 0;
            for (int i = 0; i < 2000 && !Combat.combatFullyOver; i++)
            {
                if (Input.inputMode == Input.InputMode.Combat)
                {
                    Combat.selectedAttack = Main.creature.moves.FindIndex(m => m.pp > 0);
                    Combat.ConfirmAttack();
                }
                else Combat.Confirm();
            }
            Assert.True(Combat.combatFullyOver);
            Combat.Confirm();
            Assert.Equal(Main.Menus.Main, Main.currentMenu);
        }

        /// <summary>
        /// Picks a main menu entry as a player does, moving down from the top.
        /// </summary>
        public static void Choose(int button)
        {
            for (int i = 0; i < button; i++) Menu.MoveSelection(1);
            Menu.Confirm();
        }

        public static List<string> Texts(IEnumerable<object> objects)
        {
            return objects.OfType<VBXSE.GText>().Select(t => t.text).ToList();
        }
    }

    /// <summary>
    /// Another player: a second GNI connection that the test drives.
    /// </summary>
    public class Peer : GNIClient
    {
        readonly BlockingCollection<GNIData> inbox = new BlockingCollection<GNIData>();
        public readonly List<GNIData> seen = new List<GNIData>();
        public Creature creature;

        public Peer()
        {
            TestGame.Ensure();
            StartClient("127.0.0.1", 5848);
            AutoPoll();
        }

        public override void OnDataReceived(GNIData data, uint source = 0)
        {
            inbox.Add(data);
        }

        /// <summary>
        /// The first of these keys to come; what comes before it is kept in seen.
        /// </summary>
        public GNIData Expect(params string[] keys)
        {
            while (inbox.TryTake(out GNIData data, 5000))
            {
                seen.Add(data);
                if (keys.Contains(data.keyString)) return data;
            }
            throw new Xunit.Sdk.XunitException("Nothing came under " + string.Join(", ", keys));
        }

        public void Send(string key, int value = 0) { SendSignal(tcpClient, new GNIData(key, value)); }
        public void Send(string key, string value) { SendSignal(tcpClient, new GNIData(key, value)); }

        /// <summary>
        /// Registers a creature with these moves, as a first start does.
        /// </summary>
        public Peer Register(params int[] moves)
        {
            Send("getcode");
            Send("getpass");
            creature = new Creature();
            creature.name = "PEER";
            creature.code = Expect("freecode").valueString;
            creature.pass = Expect("freepass").valueBytes;
            creature.moves = moves.Select(m => Move.allMoves[m]).ToList();
            Upload(creature);
            Lookup(creature.code);
            return this;
        }

        public void Send(string key, byte[] value)
        {
            GNIData data = new GNIData(key, 0);
            data.valueType = GNIDataType.ByteArray;
            data.valueBytes = value;
            SendSignal(tcpClient, data);
        }

        public void Upload(Creature c)
        {
            Send("serialize", c.Serialize());
        }

        /// <summary>
        /// The creature stored under a CODE, or null.
        /// </summary>
        public Creature Lookup(string code)
        {
            Send("entercode", code);
            GNIData answer = Expect("thatcreature", "donotexist");
            return answer.keyString == "thatcreature" ? new Creature(answer.valueBytes) : null;
        }
    }
}
