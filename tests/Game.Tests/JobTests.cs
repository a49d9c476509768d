using System.Collections.Generic;
using System.IO;
using System.Linq;
using DIGIEVO;
using Microsoft.Xna.Framework.Audio;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    /// <summary>
    /// One test for each job a player has, through the game's own handlers.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void FirstStartRegistersWritesTheAccessFileAndAsksForAName()
        {
            Ensure();
            // With no accessfile, StartGame takes the first-start path: it gets a CODE and a pass
            // from the server and writes the pass to the file.
            File.Delete("accessfile");
            Main.StartGame();

            Assert.Equal(Main.Menus.NameCreature, Main.currentMenu);
            // The server draws its CODEs only from capitals and digits, so they match this
            // pattern.
            Assert.Matches("^[A-Z0-9]+$", Main.creature.code);
            // The file's first line is the pass values, each followed by a space: values 1, 2 and
            // 3 give "1 2 3 ".
            Assert.Equal(string.Join(" ", Main.creature.pass) + " ", File.ReadAllLines("accessfile")[0]);
            // The creature is stored once before it has a name, under the name UNKNOWN.
            Assert.Equal("UNKNOWN", WaitStored(c => true).name);
        }

        [Fact]
        public void NamingIgnoresAnEmptyNameThenSavesItAndOpensTheMainMenu()
        {
            Ensure();
            File.Delete("accessfile");
            Main.StartGame();
            // Confirming with no text entered leaves the naming menu open.
            Menu.Confirm();
            Assert.Equal(Main.Menus.NameCreature, Main.currentMenu);

            Input.enteredText = "REX 2";
            // After one frame the game shows the entered text with an underscore after it.
            Frames(1);
            Assert.Equal("REX 2_", Menu.spriteText.text);
            Menu.Confirm();

            Assert.Equal(Main.Menus.Main, Main.currentMenu);
            // Waits until the server's copy carries the new name, which shows the name was
            // uploaded.
            WaitStored(c => c.name == "REX 2");
        }

        [Fact]
        public void ResumeLoadsTheStoredCreatureAndAnUnknownPassIsRefused()
        {
            StartNew("RESUMED");
            string code = Main.creature.code;
            // The accessfile now holds a pass the server knows, so the restarted game resumes at
            // the main menu with the same creature.
            Restart();
            Assert.Equal(Main.Menus.Main, Main.currentMenu);
            Assert.Equal("RESUMED", Main.creature.name);
            Assert.Equal(code, Main.creature.code);

            // The server only hands out 16-byte passes, so this three-value pass has no entry; the
            // server answers donothave and the game shows a fatal notice.
            File.WriteAllText("accessfile", "1 2 3 \n");
            Main.StartGame();
            Assert.Equal(Menu.NotificationReason.FatalError, Menu.notificationReason);
            Assert.Contains("not recognized", Menu.notificationGText.text);
            Assert.Equal(Input.InputMode.Notification, Input.inputMode);
            Menu.CancelNotification();
        }

        [Fact]
        public void WithoutAServerTheGameSaysItCouldNotConnect()
        {
            Ensure();
            // With the listener stopped, StartGame cannot connect; the finally starts the same
            // server again even if StartGame throws, and its stored creatures are kept.
            server.Stop();
            try { Main.StartGame(); }
            finally { server.Start(); }
            Assert.Equal(Menu.NotificationReason.FatalError, Menu.notificationReason);
            Assert.Contains("Could not connect", Menu.notificationGText.text);
            Menu.CancelNotification();

            // A server that takes the connection and never answers is given up on.
            File.WriteAllText("accessfile", "1 2 3 \n");
            Assert.True(ReturnsWithoutAnswer(Main.StartGame));
            // Giving up ends in the same fatal notice as having no server at all.
            Assert.Equal(Menu.NotificationReason.FatalError, Menu.notificationReason);
            Assert.Contains("Could not connect", Menu.notificationGText.text);
            Menu.CancelNotification();
        }

        [Fact]
        public void MainMenuWrapsJumpsToExitOnCancelAndShowsTheCreature()
        {
            StartNew("MENU");
            // The main menu has nine buttons, 0 to 8: moving up from 0 wraps to 8, which switches
            // to its second image (index 1), and moving down from 8 wraps back to 0.
            Menu.MoveSelection(-1);
            Assert.Equal(8, Menu.selectedButton);
            Assert.Equal(1, Menu.buttons[8].currentImage);
            Menu.MoveSelection(1);
            Assert.Equal(0, Menu.selectedButton);
            // Cancel moves the selection from 0 to the last button, 8.
            Menu.Cancel();
            Assert.Equal(8, Menu.selectedButton);

            // Texts gathers the strings of the presentation objects; the HP and AGI lines use the
            // creature's own getters.
            var lines = Texts(Menu.creaturePresentationObjects);
            Assert.Contains("MENU", lines);
            Assert.Contains("HP: " + Main.creature.GetMaxHP(), lines);
            Assert.Contains("AGI: " + Main.creature.GetAGI(), lines);
        }

        [Fact]
        public void LocalBattleAgainstABotEarnsExpAndUploadsTheCreature()
        {
            StartNew("LOCAL");
            // Button 0 lists the bots; one step down picks the second, DISABLER, a DARK creature.
            Choose(0);
            Assert.Equal(Main.Menus.ListOfEnemies, Main.currentMenu);
            Menu.MoveSelection(1);
            Menu.Confirm();

            Assert.Equal(Main.Menus.Combat, Main.currentMenu);
            Assert.Equal("DISABLER", Combat.enemy.name);
            Assert.Equal(Element.DARK, Combat.enemy.element);
            // Combat gets one attack button for each move the creature has.
            Assert.Equal(Main.creature.moves.Count, Combat.attackButtons.Count);
            FightToEnd();
            Assert.True(Main.creature.EXP > 0);
            WaitStored(c => c.EXP == Main.creature.EXP);
        }

        [Fact]
        public void RandomBattleFightsAnotherPlayersCreatureForExp()
        {
            // A second registered creature gives the server's randombattle a CODE other than the
            // player's; with none, the server would send the player's own creature back.
            new Peer().Register(1);
            StartNew("RANDOM");
            Choose(1);
            // The enemy arrives from the server later, so the test waits for both combat and its
            // input mode.
            WaitFor(() => Main.currentMenu == Main.Menus.Combat && Input.inputMode == Input.InputMode.Combat);

            Assert.False(Combat.enemy.artificial);
            Assert.NotEqual(Main.creature.code, Combat.enemy.code);
            FightToEnd();
            Assert.True(Main.creature.EXP > 0);
        }

        [Fact]
        public void CustomBattleIsFriendlyAndAnUnknownCodeIsNoticed()
        {
            Peer other = new Peer().Register(1);
            StartNew("CUSTOM");
            Choose(2);
            Assert.Equal(Main.Menus.CustomBattle, Main.currentMenu);
            Input.enteredText = other.creature.code;
            Menu.Confirm();

            Assert.Equal(Main.Menus.Combat, Main.currentMenu);
            Assert.Equal("PEER", Combat.enemy.name);
            FightToEnd();
            // A custom battle gives no EXP.
            Assert.Equal(0, Main.creature.EXP);

            AssertCodeUnknown(2);
        }

        /// <summary>
        /// A CODE the server never hands out (it has an O and a 1) gets the game's notice.
        /// </summary>
        static void AssertCodeUnknown(int mainButton)
        {
            Choose(mainButton);
            // Besides the O and the 1, this CODE has seven characters where the server's have six;
            // the server answers donotexist and the game returns to the main menu with a notice.
            Input.enteredText = "NOSUCH1";
            Menu.Confirm();
            Assert.Equal(Main.Menus.Main, Main.currentMenu);
            Assert.Contains("No creature with that code", Menu.notificationGText.text);
            Menu.ConfirmNotification();
        }

        [Fact]
        public void AutoBattlePicksThePlayersMovesByItself()
        {
            Peer other = new Peer().Register(1);
            StartNew("AUTO");
            Choose(3);
            Input.enteredText = other.creature.code;
            Menu.Confirm();

            Assert.Equal(Main.Menus.Combat, Main.currentMenu);
            // An auto battle opens on turn 1 without handing input to the player.
            Assert.Equal("[Turn 1]", Combat.targetCombatText);
            Assert.NotEqual(Input.InputMode.Combat, Input.inputMode);
            FightToEnd();
            Assert.Equal(0, Main.creature.EXP);
            AssertCodeUnknown(3);
        }

        [Fact]
        public void OnlineHostWaitsStopsOnXAndResolvesTheJoinersMove()
        {
            StartNew("HOST");
            Choose(4);
            Assert.Equal(Main.Menus.OnlineBattle, Main.currentMenu);
            // The first OnlineBattle button hosts and shows the creature's own CODE for the joiner
            // to enter.
            Menu.Confirm();
            Assert.Equal(Main.Menus.Hosting, Main.currentMenu);
            Assert.Contains(Main.creature.code, Texts(Menu.menuElements));

            // X reaches Cancel through the vertical menu input.
            Assert.Equal(Input.InputMode.VerticalMenu, Input.inputMode);
            // Cancel stops hosting: the server drops the CODE from its hosts, so the join below
            // gets nosuchgame.
            Menu.Cancel();
            Assert.Equal(Main.Menus.OnlineBattle, Main.currentMenu);
            SyncGame();
            Peer joiner = new Peer().Register(1);
            joiner.Send("joingame", Main.creature.code);
            joiner.Expect("nosuchgame");

            // Hosting again lets the join pair the two: the server takes the host entry out, so a
            // CODE can be joined once, and sends each side the other's creature as yourenemy.
            Menu.Confirm();
            SyncGame();
            joiner.Send("joingame", Main.creature.code);
            Assert.Equal("HOST", new Creature(joiner.Expect("yourenemy").valueBytes).name);
            WaitFor(() => Main.currentMenu == Main.Menus.Combat && Input.inputMode == Input.InputMode.Combat);
            Assert.Equal("PEER", Combat.enemy.name);

            // The server passes the joiner's mymove on to the host game as hismove, which the game
            // keeps as the enemy's chosen move.
            joiner.Send("mymove", 1);
            WaitFor(() => Combat.preDefinedEnemyMove == 1);
            Combat.selectedAttack = 0;
            // With both moves known, the host resolves the turn and sends results under OB keys,
            // which the server relays unchanged, then endofturn, which reaches the joiner as
            // taketurn; slot 0 is reported as move 1.
            Combat.ConfirmAttack();
            Assert.Equal(1, joiner.Expect("OBhostmove").valueInt);
            joiner.Expect("taketurn");
            Assert.Contains(joiner.seen, d => d.keyString == "OBjoinmove" && d.valueInt == 1);
            Assert.Contains(joiner.seen, d => d.keyString == "OBplayerorder");

            // A charged move that is not in the first slot is told as itself when released.
            Main.creature.moves = new List<Move> { Move.allMoves[1], Move.allMoves[12] };
            // Round 0 picks the charged move in slot 1; round 1 picks nothing while it is
            // released, and both report 12, its number in Move.allMoves, not its slot.
            for (int round = 0; round < 2; round++)
            {
                joiner.Send("mymove", 1);
                WaitFor(() => Combat.preDefinedEnemyMove == 1);
                while (Combat.backLog.Count > 0) Combat.Confirm();
                Combat.Confirm();
                if (round == 0)
                {
                    Combat.selectedAttack = 1;
                    Combat.ConfirmAttack();
                }
                Assert.Equal(12, joiner.Expect("OBhostmove").valueInt);
                joiner.Expect("taketurn");
            }
        }

        [Fact]
        public void OnlineJoinerSendsItsMoveAndReplaysTheHostsTurn()
        {
            Peer host = new Peer().Register(1);
            // The peer hosts before the game starts, so its CODE is in the server's hosts when the
            // game joins.
            host.Send("starthosting");
            host.Lookup(host.creature.code);
            StartNew("JOINER");
            Choose(4);
            Menu.MoveSelection(1);
            Menu.Confirm();
            Assert.Equal(Main.Menus.Joining, Main.currentMenu);
            // No game is hosted under NOGAME1, so the server answers nosuchgame; the answer
            // arrives later, hence the wait, and the game stays on OnlineBattle.
            Input.enteredText = "NOGAME1";
            Menu.Confirm();
            WaitFor(() => Menu.notificationGText.text.Contains("No game is being hosted"));
            Assert.Equal(Main.Menus.OnlineBattle, Main.currentMenu);
            Menu.ConfirmNotification();

            Menu.MoveSelection(1);
            Menu.Confirm();
            Input.enteredText = host.creature.code;
            Menu.Confirm();
            WaitFor(() => Main.currentMenu == Main.Menus.Combat && Input.inputMode == Input.InputMode.Combat);
            Assert.Equal("JOINER", new Creature(host.Expect("yourenemy").valueBytes).name);
            Combat.selectedAttack = 0;
            Combat.ConfirmAttack();
            // The joiner's pick goes out as mymove and reaches the host as hismove, slot 0 as 1.
            Assert.Equal(1, host.Expect("hismove").valueInt);

            int myHP = Main.creature.HP;
            int enemyHP = Combat.enemy.HP;
            (string, int)[] results = { ("OBhostmove", 1), ("OBjoinmove", 1), ("OBhoststored", -1), ("OBjoinstored", -1),
                ("OBplayerorder", 0), ("OBhostpp", 9), ("OBjoinpp", 8), ("OBhostfail", 0), ("OBjoinfail", 0),
                ("OBhostmiss", 0), ("OBjoinmiss", 0), ("OBhostdamage", 3), ("OBjoindamage", 4) };
            foreach ((string key, int value) in results)
                host.Send(key, value);
            // endofturn reaches the game as taketurn, which ends the replay and moves the turn
            // from 1 to 2.
            host.Send("endofturn");
            WaitFor(() => Combat.turn == 2);

            // The replay takes the host's damage, 3, from the joiner's creature and the joiner's
            // damage, 4, from the enemy; OBjoinpp sets the used move's pp to 8, while OBhostpp 9
            // belongs to the host.
            Assert.Equal(myHP - 3, Main.creature.HP);
            Assert.Equal(enemyHP - 4, Combat.enemy.HP);
            Assert.Equal(8, Main.creature.moves[0].pp);
        }

        [Fact]
        public void EvolvingLearnsAMoveForExpOncePerCode()
        {
            Peer other = new Peer().Register(1, 2);
            StartNew("EVOLVER");
            Main.creature.moves.RemoveAll(m => m.type == 2);
            Main.creature.EXP = 60;
            Choose(5);
            Assert.Equal(Main.Menus.EvolveKey, Main.currentMenu);
            Input.enteredText = other.creature.code;
            // This CODE is neither the player's nor one it evolved from, so the server sends
            // mayevolve first and the profile offers EVOLVE MOVES.
            Menu.Confirm();
            Assert.Equal(Main.Menus.Profile, Main.currentMenu);
            Assert.Equal("EVOLVE MOVES", Menu.buttonTexts[0].text);

            Menu.Confirm();
            Menu.MoveSelection(1);
            Menu.Confirm();
            Assert.Equal(Input.InputMode.YesNo, Input.inputMode);
            // Yes learns FIRE and takes EXP from 60 to 10, a cost of 50.
            Menu.ConfirmNotification();
            Assert.Contains(Main.creature.moves, m => m.name == "FIRE");
            Assert.Equal(10, Main.creature.EXP);
            Menu.ConfirmNotification();
            WaitStored(c => c.moves.Any(m => m.name == "FIRE") && c.EXP == 10);

            Menu.Cancel();
            Menu.Cancel();
            // The server now keeps this CODE under the player's pass as one it evolved from, so no
            // mayevolve comes and the profile only offers VIEW MOVES.
            Choose(5);
            Input.enteredText = other.creature.code;
            Menu.Confirm();
            Assert.Equal("VIEW MOVES", Menu.buttonTexts[0].text);
            Menu.Cancel();
            AssertCodeUnknown(5);

            // A CODE that gets no answer at all is given up on.
            Choose(5);
            Input.enteredText = other.creature.code;
            Assert.True(ReturnsWithoutAnswer(() =>
            {
                Main.client = new Client("127.0.0.1", 5848);
                Menu.Confirm();
            }));
            // Giving up sends the game back to the main menu with the connect notice.
            Assert.Equal(Main.Menus.Main, Main.currentMenu);
            Assert.Contains("Could not connect", Menu.notificationGText.text);
            Menu.ConfirmNotification();
        }

        [Fact]
        public void ForgettingAMoveLastsAfterARestart()
        {
            StartNew("FORGET");
            Choose(6);
            Assert.Equal(Main.Menus.Moves, Main.currentMenu);
            // One step down selects the second of the creature's two moves, and yes on
            // ConfirmForget removes it.
            Menu.MoveSelection(1);
            Menu.Confirm();
            Assert.Equal(Menu.NotificationReason.ConfirmForget, Menu.notificationReason);
            Menu.ConfirmNotification();
            Assert.Single(Main.creature.moves);

            Restart();
            // The forgetting was stored: after Restart only TACKLE remains.
            Assert.Equal("TACKLE", Assert.Single(Main.creature.moves).name);

            // With every move forgotten, a battle goes on with FOCUS alone.
            Choose(6);
            Menu.Confirm();
            Menu.ConfirmNotification();
            Assert.Empty(Main.creature.moves);
            Menu.Cancel();
            // The second bot's battle opens, and with no moves the creature, named FORGET,
            // focuses.
            Choose(0);
            Menu.MoveSelection(1);
            Menu.Confirm();
            Assert.Contains("FORGET tries to focus!", Combat.backLog);
        }

        [Fact]
        public void ErasingATraitLastsAfterARestart()
        {
            StartNew("ERASE");
            // The names after the first trait must be all that remain once the first, selected
            // trait is erased.
            string[] kept = Main.creature.traits.Skip(1).Select(t => t.name).ToArray();
            Choose(7);
            Assert.Equal(Main.Menus.Traits, Main.currentMenu);
            Menu.Confirm();
            Assert.Equal(Menu.NotificationReason.ConfirmErase, Menu.notificationReason);
            Menu.ConfirmNotification();

            Restart();
            // The same names come back in the same order after Restart, so the erase was stored.
            Assert.Equal(kept, Main.creature.traits.Select(t => t.name));
        }

        [Fact]
        public void AudioLoadsEverySoundAndPlaysMusicByName()
        {
            Ensure();
            // Keys are sorted ordinally, so the check does not depend on dictionary order: five
            // sounds and three music tracks.
            Assert.Equal(new[] { "attack", "confirm", "cursor", "dodge", "hit" }, Audio.sounds.Keys.OrderBy(k => k, System.StringComparer.Ordinal));
            Assert.Equal(new[] { "EVOLUTION BATTLE", "EVOLUTION LOSS", "EVOLUTION VICTORY" }, Audio.music.Keys.OrderBy(k => k, System.StringComparer.Ordinal));
            // PlayMusic finds the track by name and leaves it playing as currentMusic.
            Audio.PlayMusic("EVOLUTION VICTORY");
            Assert.Equal(SoundState.Playing, Audio.currentMusic.State);
        }
    }
}
