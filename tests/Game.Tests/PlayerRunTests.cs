/*
 * Runs the built game as its own dotnet process for each test and watches how that process ends.
 * PlayerRun ties one process to one temporary folder. The constructor copies Content into the
 * folder and starts the game there. WaitRegistered waits for the accessfile the game writes, Press
 * and QuitsOn send keys, and Dispose stops the game and deletes the folder. The server-less test
 * stops the shared TestGame server and starts it again in finally, so later tests still find it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DIGIEVO;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The ways out of the game end the process, so these start the built game as a player
    /// does, in a folder of its own, and press keys in its window with xdotool.
    /// </summary>
    public class PlayerRunTests
    {
        sealed class PlayerRun : IDisposable
        {
            /// <summary>
            /// A new Guid in "N" form (32 hex digits, no hyphens) gives each run its own folder, so
            /// no accessfile carries over between runs.
            /// </summary>
            readonly string folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
            readonly Process process;

            public PlayerRun()
            {
                // Starts the shared server on 5848 before the game process tries to reach
                // 127.0.0.1.
                TestGame.Ensure();
                string content = Path.Combine(AppContext.BaseDirectory, "Content");
                foreach (string file in Directory.GetFiles(content, "*", SearchOption.AllDirectories))
                {
                    // GetRelativePath keeps subfolders: Content/a/b.png is copied to
                    // folder/Content/a/b.png, and CreateDirectory makes the missing folders first.
                    string copy = Path.Combine(folder, "Content", Path.GetRelativePath(content, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
                // The quotes keep a dll path that has spaces as one argument, and the working
                // directory makes the game's relative Content and accessfile paths resolve inside
                // the folder.
                ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Game.dll") + "\"");
                start.WorkingDirectory = folder;
                start.Environment["GAME_SERVER"] = "127.0.0.1";
                process = Process.Start(start);
            }

            public string AccessFile { get { return Path.Combine(folder, "accessfile"); } }

            /// <summary>
            /// Waits for the first start to register, and for the frames to run.
            /// </summary>
            public void WaitRegistered()
            {
                TestGame.WaitFor(() => File.Exists(AccessFile));
                Thread.Sleep(2000);
            }

            public void Press(params string[] keys)
            {
                // The --sync option makes xdotool wait until the process has a window; only the
                // first window id printed is used.
                Process search = Process.Start(new ProcessStartInfo("xdotool", "search --sync --pid " + process.Id) { RedirectStandardOutput = true });
                string window = search.StandardOutput.ReadLine();
                search.WaitForExit();
                // Press("a", "Return") builds "windowfocus --sync W keydown a sleep 0.15 keyup a
                // sleep 0.15 keydown Return ...", so each key is held and released with pauses.
                string args = "windowfocus --sync " + window + string.Concat(keys.Select(k => " keydown " + k + " sleep 0.15 keyup " + k + " sleep 0.15"));
                Process.Start("xdotool", args).WaitForExit();
            }

            /// <summary>
            /// Presses the keys, again while the game has not yet taken them, until it ends.
            /// </summary>
            public bool QuitsOn(params string[] keys)
            {
                // Tries five times with a 3 s wait after each press. A different exit code gives
                // false at once, and a game still running after the fifth try also gives false;
                // Dispose then kills it.
                for (int i = 0; i < 5; i++)
                {
                    Press(keys);
                    if (process.WaitForExit(3000)) return process.ExitCode == 0;
                }
                return false;
            }

            public void Dispose()
            {
                // Waits for the exit even after Kill, so the process no longer runs from the
                // folder when it is deleted.
                if (!process.HasExited) process.Kill();
                process.WaitForExit();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void APlayerNamesTheCreatureThenTwoCancelsQuit()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.WaitRegistered();
                // BackSpace removes the "m", so the typed name is "tox"; the check below expects
                // it back as "TOX".
                run.Press("t", "o", "m", "BackSpace", "x", "Return");
                // The first accessfile line holds the pass as decimal byte values separated by
                // spaces; RemoveEmptyEntries skips repeated spaces.
                byte[] pass = File.ReadAllLines(run.AccessFile)[0].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(byte.Parse).ToArray();
                Peer peer = new Peer();
                // Sends the pass again until the server returns the renamed creature, because the
                // game's upload may not be stored yet.
                TestGame.WaitFor(() =>
                {
                    peer.Send("enterpass", pass);
                    return new Creature(peer.Expect("yourcreature").valueBytes).name == "TOX";
                });
                Assert.True(run.QuitsOn("Escape", "Escape"));
            }
        }

        [Fact]
        public void ExitOnTheMainMenuQuits()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.WaitRegistered();
                // Naming the creature "a" leads to the main menu, where Up and Return choose the
                // exit.
                Assert.True(run.QuitsOn("a", "Return", "Up", "Return"));
            }
        }

        [Fact]
        public void EscapeOnTheNamingScreenQuits()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.WaitRegistered();
                Assert.True(run.QuitsOn("Escape"));
            }
        }

        [Fact]
        public void WithoutAServerAKeyQuits()
        {
            TestGame.Ensure();
            TestGame.server.Stop();
            try
            {
                using (PlayerRun run = new PlayerRun())
                {
                    // Nothing can register without the server, so a fixed wait takes the place of
                    // WaitRegistered.
                    Thread.Sleep(2000);
                    Assert.True(run.QuitsOn("Return"));
                }
            }
            finally
            {
                TestGame.server.Start();
            }
        }
    }
}
