/*
 * Checks combat and evolving rules inside this process, on the one shared Game1 from TestGame, by
 * asserting on combat text and creature fields. StartBattle gives the player a fresh creature with
 * the listed moves and starts a battle against the given enemy. Lines and NextRound read the text
 * that a round produces. Setting one side's AGI to 0 lets the other side act first in the round.
 * All tests share static game state, and StartNew closes any battle left open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DIGIEVO;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    /// <summary>
    /// The rules that battles and evolving rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// The move and trait tables exist before a test builds its enemy.
        /// </summary>
        public RuleTests() { Ensure(); }

        /// <summary>
        /// Seeds Combat.random with 1 after StartCombat, so from here on each round's outcomes
        /// repeat from run to run.
        /// </summary>
        static void StartBattle(Creature enemy, params int[] myMoves)
        {
            StartNew();
            // The numbers index Move.allMoves. The asserts show 11 sets up a BARRIER, 8 heals, 12
            // is INFERNO and 1 is TACKLE.
            Main.creature.moves = myMoves.Select(m => Move.allMoves[m]).ToList();
            Combat.StartCombat(enemy);
            Combat.random = new Random(1);
        }

        static List<string> Lines()
        {
            // Puts the line now on screen first, then the queued lines.
            return new[] { Combat.targetCombatText }.Concat(Combat.backLog).ToList();
        }

        /// <summary>
        /// Reads out the round's text; the key after it opens the next round.
        /// </summary>
        static List<string> NextRound()
        {
            while (Combat.backLog.Count > 0) Combat.Confirm();
            // This one Confirm also runs when nothing was queued, so NextRound always moves the
            // battle on.
            Combat.Confirm();
            return Lines();
        }

        [Fact]
        public void BarrierBlocksTheAttackThatFollowsIt()
        {
            Creature enemy = new Creature(Creature.EnemyType.Fighter);
            enemy.moves = new List<Move> { Move.allMoves[21] };
            StartBattle(enemy, 11);
            // With the enemy at AGI 0, TESTER's barrier goes first and then blocks the enemy's
            // move 21. The unchanged HP shows that no damage got through.
            Combat.enemy.AGI = 0;
            int hp = Main.creature.HP;

            Combat.ConfirmAttack();
            Assert.Contains("TESTER has set up a BARRIER!", Lines());
            Assert.Contains("TESTER's BARRIER blocks the attack!", Lines());
            Assert.Equal(hp, Main.creature.HP);
        }

        [Fact]
        public void HealRestoresFullHP()
        {
            StartBattle(new Creature(Creature.EnemyType.TrainingDummy), 8);
            Combat.enemy.AGI = 0;
            // Dropping HP to 1 makes the heal to GetMaxHP visible.
            Main.creature.HP = 1;

            Combat.ConfirmAttack();
            Assert.Contains("TESTER was fully healed!", Lines());
            Assert.Equal(Main.creature.GetMaxHP(), Main.creature.HP);
        }

        [Fact]
        public void DisableEmptiesAMoveAndFocusWinsPPBack()
        {
            StartBattle(new Creature(Creature.EnemyType.Disabler), 1);
            // With the player at AGI 0, the Disabler acts first and empties TACKLE before it is
            // used.
            Main.creature.AGI = 0;

            Combat.ConfirmAttack();
            Assert.Contains("TESTER's TACKLE was disabled!", Lines());
            Assert.Equal(0, Main.creature.moves[0].pp);

            // With no PP left, the next round plays FOCUS by itself.
            Assert.Contains("TESTER tries to focus!", NextRound());
            // FOCUS gives back one PP, so TACKLE goes from 0 to 1.
            Assert.Equal(1, Main.creature.moves[0].pp);
        }

        [Fact]
        public void ChargedMoveWaitsATurnThenStrikes()
        {
            StartBattle(new Creature(Creature.EnemyType.TrainingDummy), 12, 1);
            Combat.enemy.AGI = 0;
            int hp = Combat.enemy.HP;

            Combat.ConfirmAttack();
            Assert.Contains("TESTER is charging an attack!", Lines());
            Assert.Equal(hp, Combat.enemy.HP);
            // yourStoredAttack holds the charged move's index (12) while charging, and -1 when
            // nothing is stored.
            Assert.Equal(12, Combat.yourStoredAttack);

            // The stored attack is released in the next round without a new choice.
            Assert.Contains("TESTER uses INFERNO!", NextRound());
            Assert.True(Combat.enemy.HP < hp);
            Assert.Equal(-1, Combat.yourStoredAttack);

            // A release that is dodged is used up all the same.
            NextRound();
            // Charges INFERNO again. AGI is then raised before the release round, so the enemy
            // dodges the release.
            Combat.ConfirmAttack();
            Combat.enemy.AGI = 100000;
            Assert.Contains("But DUMMY avoided the attack!", NextRound());
            Assert.Equal(-1, Combat.yourStoredAttack);
        }

        [Fact]
        public void UploadedCreatureComesBackWhole()
        {
            StartNew("WHOLE");
            Creature c = Main.creature;
            // These values differ from a new creature's, so the round trip through the server is
            // really tested. Restart syncs with the server and starts again in the same folder,
            // which brings the creature back.
            c.EXP = 70000;
            c.totalEXP = 123456;
            c.maxHP = 300;
            c.LearnMove(Move.allMoves[15]);
            c.LearnTrait(Trait.allTraits[5]);
            Main.SendCreature();
            Restart();

            Creature back = Main.creature;
            Assert.Equal(("WHOLE", c.code, 70000, 123456, 300, Element.DARK),
                (back.name, back.code, back.EXP, back.totalEXP, back.maxHP, back.element));
            Assert.Equal(c.moves.Select(m => m.type), back.moves.Select(m => m.type));
            Assert.Equal(c.traits.Select(t => t.type), back.traits.Select(t => t.type));
            Assert.Equal((c.ATK, c.DEF, c.SPC, c.AGI), (back.ATK, back.DEF, back.SPC, back.AGI));
        }

        [Fact]
        public void EvolvingATraitReplacesTheOneOfItsGroup()
        {
            StartNew("NATURE");
            // Takes the lowest trait index from 0 to 5 that the creature lacks. If it has traits 0
            // and 1, the choice is 2.
            int nature = Enumerable.Range(0, 6).First(t => !Main.creature.HasTrait(t));
            // The peer's creature carries only that trait. Lookup after Upload makes sure the
            // server holds it before the game asks for the code.
            Peer other = new Peer().Register(1);
            other.creature.traits = new List<Trait> { Trait.allTraits[nature] };
            other.Upload(other.creature);
            other.Lookup(other.creature.code);
            // Gives 100 EXP for the evolving, which the last assert shows is spent down to 0.
            Main.creature.EXP = 100;

            // Main menu entry 5 takes a CODE; then one step down and Confirm opens the Traits
            // menu.
            Choose(5);
            Input.enteredText = other.creature.code;
            Menu.Confirm();
            Menu.MoveSelection(1);
            Menu.Confirm();
            Assert.Equal(Main.Menus.Traits, Main.currentMenu);
            Menu.Confirm();
            Menu.ConfirmNotification();

            // Only one Nature trait remains, so the new trait replaced the old one of its group,
            // and the creature's element changed to match it.
            Assert.Single(Main.creature.traits, t => t.group == Trait.TraitGroup.Nature);
            Assert.Equal(Trait.allTraits[nature].elementToChange, Main.creature.element);
            Assert.Equal(0, Main.creature.EXP);
        }
    }
}
