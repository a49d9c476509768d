/*
 * Runs a turn-based battle between the player's creature and one enemy, keeping all battle state
 * in static fields that StartCombat resets. ShowAttacks draws the move buttons and then waits for
 * a key, picks a move itself, or goes straight to PlayRound. PlayRound settles the enemy move and
 * the turn order, then calls PerformAttack for each side. Every result is queued as text, and
 * lines starting with "/" are commands for sound, music, HP bars and the end of battle that run
 * only when the queue reaches them. Update types the current line and scrolls the background each
 * frame, and once the queue is empty NextText shows the buttons for the next turn. Online, the
 * host rolls every outcome and reports it through OBSend, while the joining side reads each roll
 * from PreDefinedCombatResults.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using VBXSE;

namespace DIGIEVO
{
	/// <summary>
	/// Values persist between battles unless StartCombat resets them; friendly, auto and online
	/// stay as the caller set them.
	/// </summary>
	public static class Combat
	{
		/// <summary>
		/// Screen layout in pixels: the text area starts at y 405, and FIRST_ROW_BEGIN_LEFT and
		/// SECOND_ROW_BEGIN_LEFT are the x positions of the two button columns.
		/// </summary>
		public const int COMBAT_TEXT_BEGIN_TOP = 405;
		public const int COMBAT_TEXT_BEGIN_LEFT = 20;
		public const int FIRST_ROW_BEGIN_LEFT = 70;
		public const int SECOND_ROW_BEGIN_LEFT = 430;
		public const int CHOICE_SPACING = 45;
		public const int BUTTON_TEXT_X = 10;
		public const int BUTTON_TEXT_Y = 5;
		public const int CREATURE_ONE_X = 155;
		public const int CREATURE_ONE_Y = 125;
		public const int CREATURE_TWO_X = 515;
		public const int CREATURE_TWO_Y = 125;
		/// <summary>
		/// Y of the HP bar under each creature; each bar uses its creature's x.
		/// </summary>
		public const int HP_BAR_ONE = 280;
		public const int HP_BAR_TWO = 280;
		/// <summary>
		/// Pixels per second the tiled background scrolls left.
		/// </summary>
		public const float BACKGROUND_MOVE_SPEED = 90;

		/// <summary>
		/// Index into Main.creature.moves of the highlighted move; -1 means no move has PP and the
		/// round uses Move.allMoves[10].
		/// </summary>
		public static int selectedAttack = 0;

		public static Creature enemy;

		public static bool combatOver = false;
		public static bool combatFullyOver = false;
		/// <summary>
		/// Type of a charging move waiting to be released next turn, or -1 when there is none;
		/// moves of type 12 to 15 set it on first use.
		/// </summary>
		public static int yourStoredAttack = -1;
		public static int enemystoredAttack = -1;
		/// <summary>
		/// Type of the move the enemy uses this round; a move's type is also its index into
		/// Move.allMoves.
		/// </summary>
		public static int enemyAttack = -1;
		public static bool playerBarrier = false;
		public static bool enemyBarrier = false;
		public static bool friendly = false;
		public static bool auto = false;

		public static int turn = 1;

		// 0 no online, 1 host, 2 join
		public static int online = 0;
		/// <summary>
		/// Milliseconds since the last keep-alive, which is sent once this passes 1000.
		/// </summary>
		public static int keepAliveTimer = 0;

		/// <summary>
		/// Enemy move supplied from outside for the current round; -1 until known, and set back to
		/// -1 at the end of each round.
		/// </summary>
		public static int preDefinedEnemyMove = -1;

		public static bool readyToFight = false;

		/// <summary>
		/// Letters of targetCombatText shown so far, kept as a float so fractional progress per
		/// frame adds up.
		/// </summary>
		public static float lettersDisplayed = 0;
		/// <summary>
		/// Line being typed out; while it is empty DisplayText acts on a new line at once instead
		/// of queueing it.
		/// </summary>
		public static string targetCombatText = "";
		public static List<string> backLog = new List<string>();
		/// <summary>
		/// Milliseconds since the current line started; once this passes maxTextwait, Update
		/// advances the queue without a key press.
		/// </summary>
		public static int textwait = 0;
		public static int maxTextwait = 1000;
		
		/// <summary>
		/// Finished lines shown above the line being typed, kept at four entries.
		/// </summary>
		public static List<string> displayedLines = new List<string>();

		public static Random random;
		public static List<Sprite> attackButtons;
		public static List<GText> attackTexts;

		public static Sprite combatBar;

		public static Sprite creatureOneSprite;
		public static Sprite creatureTwoSprite;

		public static GText combatText;

		public static Sprite background1;
		public static Sprite background2;

		public static Sprite HPBar1;
		public static Sprite HPBar2;

		/// <summary>
		/// Fractional pixels carried over from the last frame's scroll, one value per background
		/// tile.
		/// </summary>
		static float remainder1 = 0;
		static float remainder2 = 0;
		
		/// <summary>
		/// Starts a practice battle against a new training dummy.
		/// </summary>
		public static void StartCombat()
		{
			enemy = new Creature(Creature.EnemyType.TrainingDummy);
			StartCombat(enemy);
		}

		/// <summary>
		/// Resets the per-battle state, builds the scene and heals the enemy to full before the HP
		/// bars are first drawn.
		/// </summary>
		public static void StartCombat(Creature enemy)
		{
			readyToFight = false;
			PreDefinedCombatResults.Reset();
			preDefinedEnemyMove = -1;
			turn = 1;
			Main.currentMenu = Main.Menus.Combat;
			SpriteEngine.Nuke();
			
			Combat.enemy = enemy;
			
			enemy.ApplyTraits();
			enemy.FullHeal();

			combatOver = false;
			combatFullyOver = false;
			random = new Random();
			// Empties the text queue and refills the history with four blank lines.
			ResetDisplayed();
			yourStoredAttack = -1;
			enemystoredAttack = -1;
			playerBarrier = false;
			enemyBarrier = false;

			SpriteEngine.EraseGObject(background1);
			SpriteEngine.EraseGObject(background2);

			background1 = SpriteEngine.CreateSprite("backgroundCombat", 0, 0, 1);
			background2 = SpriteEngine.CreateSprite("backgroundCombat", 800, 0, 1);
			background1.depth = 500;
			background2.depth = 501;

			combatBar = SpriteEngine.CreateMultiSprite(new string[] { "CombatBarPassive", "CombatBarActive" }, 0, 0, 1);
			combatBar.depth = 5;

			// Eleven frames let a bar show 0 to 10 tenths of full health; UpdateHP chooses the
			// frame.
			string[] animation = new string[] { "hp_0", "hp_1", "hp_2", "hp_3", "hp_4", "hp_5", "hp_6", "hp_7", "hp_8", "hp_9", "hp_10" };

			HPBar1 = SpriteEngine.CreateMultiSprite(animation, CREATURE_ONE_X, HP_BAR_ONE, 1);
			HPBar2 = SpriteEngine.CreateMultiSprite(animation, CREATURE_TWO_X, HP_BAR_TWO, 1);

			combatText = SpriteEngine.CreateGText("", COMBAT_TEXT_BEGIN_LEFT, COMBAT_TEXT_BEGIN_TOP);

			creatureOneSprite = Main.creature.CreateSprite(CREATURE_ONE_X, CREATURE_ONE_Y);
			creatureTwoSprite = enemy.CreateSprite(CREATURE_TWO_X, CREATURE_TWO_Y);

			Sprite scanlineOne = SpriteEngine.CreateSprite("scanline1", CREATURE_ONE_X, CREATURE_ONE_Y, 1);
			Sprite scanlineTwo = SpriteEngine.CreateSprite("scanline1", CREATURE_TWO_X, CREATURE_TWO_Y, 1);
			scanlineOne.depth = -15;
			scanlineTwo.depth = -15;

			SpriteEngine.CreateGText(Main.creature.name, CREATURE_ONE_X, CREATURE_ONE_Y - 50);
			SpriteEngine.CreateGText(enemy.name, CREATURE_TWO_X, CREATURE_TWO_Y - 50);

			SpriteEngine.CreateGText("POWER RATING: " + Main.creature.totalEXP, CREATURE_ONE_X - 50, 330);
			SpriteEngine.CreateGText("POWER RATING: " + enemy.totalEXP, CREATURE_TWO_X - 50, 330);
			
			UpdateHP();

			ShowAttacks();
			Audio.PlayMusic("EVOLUTION BATTLE", true);
		}

		/// <summary>
		/// Draws one button per move of the player's creature, then decides how the turn starts:
		/// wait for input, pick a random move when auto is set, or skip input when a charge is
		/// pending or no PP is left.
		/// </summary>
		public static void ShowAttacks()
		{
			selectedAttack = 0;
			combatBar.currentImage = 1;
			attackButtons = new List<Sprite>();
			attackTexts = new List<GText>();
			int index;
			for (index = 0; index < Main.creature.moves.Count; index++) {
				var left = Combat.FIRST_ROW_BEGIN_LEFT;
				// Moves 0 to 3 run down the first column at y 405, 450, 495 and 540; from index 4
				// the second column is used, and subtracting 180 lifts move 4 to y 405 and move 5
				// to 450.
				if (index > 3) {
					left = Combat.SECOND_ROW_BEGIN_LEFT;
				}
				var top = Combat.COMBAT_TEXT_BEGIN_TOP + Combat.CHOICE_SPACING * index;
				if (index > 3) {
					top -= 180;
				}
				attackButtons.Add(SpriteEngine.CreateMultiSprite(new string[]
				{
					"AttackButtonPassive",
					"AttackButtonActive"
				}, left, top, 1));
				// Buttons for moves with no PP are greyed; ConfirmAttack ignores them.
				if (Main.creature.moves[index].pp <= 0) {
					attackButtons[attackButtons.Count - 1].color = Color.DarkGray;
				}
				var label = Main.creature.moves[index].name + " (" + Main.creature.moves[index].pp + "/" + Main.creature.moves[index].maxPP + ")";
				// Centres the label near left + 150 at an estimated 6.5 pixels per letter: a
				// 13-letter label gives floor(84.5) = 84, so x = 70 + 150 - 84 = 136.
				var labelX = left + 150 - (int) Math.Floor(label.Length * 6.5);
				attackTexts.Add(SpriteEngine.CreateGText(label, labelX, top + BUTTON_TEXT_Y));
			}
			Combat.UpdateSelectedAttack();
			var totalPP = 0;
			for (index = 0; index < Main.creature.moves.Count; index++) {
				totalPP += Main.creature.moves[index].pp;
			}
			if (totalPP > 0) {
				if (Combat.yourStoredAttack == -1) {
					if (Combat.auto == false) {
						Input.inputMode = Input.InputMode.Combat;
						Main.currentMenu = Main.Menus.Combat;
					} else {
						// Draws until a move with PP comes up; the loop ends because totalPP is
						// positive, so at least one move has PP.
						bool chosen = false;
						while (!chosen) {
							Combat.selectedAttack = Combat.random.Next(Main.creature.moves.Count);
							if (Main.creature.moves[Combat.selectedAttack].pp > 0) {
								chosen = true;
							}
						}
						Combat.HideAttacks();
						Input.inputMode = Input.InputMode.CombatWait;
						Combat.PlayRound();
					}
				} else {
					// A pending charge is released without asking: offline, or once the enemy move
					// is known, the round runs here, a joiner sends the stored move, and a host
					// with no enemy move yet only waits.
					readyToFight = true;
					Combat.HideAttacks();
					Input.inputMode = Input.InputMode.CombatWait;
					if (Combat.online == 0 || Combat.preDefinedEnemyMove != -1) {
						Combat.PlayRound();
					} else if (Combat.online == 2) {
						Main.client.SendMyAttack(Combat.yourStoredAttack);
					}
				}
			} else {
				Combat.readyToFight = true;
				Combat.HideAttacks();
				Input.inputMode = Input.InputMode.CombatWait;
				// -1 makes PlayRound and PerformAttack use Move.allMoves[10] instead of a listed
				// move, and 10 is what a joiner sends.
				Combat.selectedAttack = -1;
				if (Combat.online == 0 || Combat.preDefinedEnemyMove != -1) {
					PlayRound();
				} else if (Combat.online == 2) {
					Main.client.SendMyAttack(10);
				}
			}
		}

		/// <summary>
		/// Four blank lines match the trimming in NextText, which keeps the history at exactly four
		/// entries.
		/// </summary>
		public static void ResetDisplayed()
		{
			Combat.backLog = new List<string>();
			Combat.displayedLines = new List<string>();
			for (int index = 0; index < 4; index++) {
				Combat.displayedLines.Add("");
			}
		}

		/// <summary>
		/// ShowAttacks fills attackButtons and attackTexts in pairs, so one index walks both lists.
		/// </summary>
		public static void HideAttacks()
		{
			combatBar.currentImage = 0;
			for (int index = 0; index < attackButtons.Count; index++) {
				SpriteEngine.EraseGObject(attackButtons[index]);
				SpriteEngine.EraseGObject(attackTexts[index]);
			}
		}

		/// <summary>
		/// Frame 1 is the highlighted button; every other button is set to frame 0.
		/// </summary>
		public static void UpdateSelectedAttack()
		{
			for (int index = 0; index < attackButtons.Count; index++) {
				attackButtons[index].currentImage = 0;
				if (Combat.selectedAttack == index) {
					attackButtons[index].currentImage = 1;
				}
			}
		}

		/// <summary>
		/// Sets each bar frame to HP as tenths of max, rounded up: 37 of 100 gives 3.7, so frame
		/// hp_4; any HP above zero shows at least hp_1.
		/// </summary>
		public static void UpdateHP()
		{
			Combat.HPBar1.currentImage = (int) Math.Ceiling((float) Main.creature.HP / Main.creature.GetMaxHP() * 10);
			Combat.HPBar2.currentImage = (int) Math.Ceiling((float) enemy.HP / enemy.GetMaxHP() * 10);
		}

		/// <summary>
		/// Works like the overload above but takes HP numbers from an /updatehp command, so the
		/// bars match the message on screen rather than the creature's HP at this moment.
		/// </summary>
		public static void UpdateHP(int HP1, int HP2)
		{
			Combat.HPBar1.currentImage = (int) Math.Ceiling((float) HP1 / Main.creature.GetMaxHP() * 10);
			Combat.HPBar2.currentImage = (int) Math.Ceiling((float) HP2 / enemy.GetMaxHP() * 10);
		}

		/// <summary>
		/// Any horizontal input moves between columns by adding or subtracting 4, and vertical
		/// input steps within a column. The checks at 4 and 3 stop a step from crossing between
		/// columns: at 3, pressing down gives 4, which is set back to 3. The final loops clamp into
		/// the move list, so with five moves, 1 plus 4 gives 5, which becomes 4.
		/// </summary>
		public static void MoveSelection(int deltaX, int deltaY)
		{
			Audio.PlaySound("cursor");
			if (deltaX > 0 || deltaX < 0) {
				if (Combat.selectedAttack < 4) {
					Combat.selectedAttack += 4;
				} else {
					Combat.selectedAttack -= 4;
				}
			}
			Combat.selectedAttack += deltaY;
			if (deltaY > 0 && Combat.selectedAttack == 4) {
				Combat.selectedAttack--;
			}
			if (deltaY < 0 && Combat.selectedAttack == 3) {
				Combat.selectedAttack++;
			}
			while (Combat.selectedAttack < 0) {
				Combat.selectedAttack++;
			}
			while (Combat.selectedAttack > Main.creature.moves.Count - 1) {
				Combat.selectedAttack--;
			}
			Combat.UpdateSelectedAttack();
		}

		/// <summary>
		/// Does nothing for a move with no PP; otherwise it hides the buttons and runs the round
		/// offline or when the enemy move is known, while a joiner sends its move type and waits.
		/// </summary>
		public static void ConfirmAttack()
		{
			if (Main.creature.moves[Combat.selectedAttack].pp > 0) {
				if (Combat.online != 0) {
					Combat.DisplayText("Waiting for opponent...");
				}
				Combat.readyToFight = true;
				Combat.HideAttacks();
				Input.inputMode = Input.InputMode.CombatWait;
				Audio.PlaySound("confirm");
				if (Combat.online == 0 || Combat.preDefinedEnemyMove != -1) {
					Combat.PlayRound();
				} else if (Combat.online == 2) {
					Main.client.SendMyAttack(Main.creature.moves[Combat.selectedAttack].type);
				}
			}
		}

		/// <summary>
		/// Returns the value unless it is -1, the marker for an online result that was not
		/// supplied, and throws in that case.
		/// </summary>
		public static int RequireKnownValue(int numberToCheck)
		{
			if (numberToCheck == -1) {
				throw new Exception();
			}
			return numberToCheck;
		}

		public static void OBSend(string signal, int value)
		{
			Main.OBSend(signal, value);
		}

		/// <summary>
		/// Resolves one turn: settles both moves, reports them through OBSend, picks who acts
		/// first, and runs up to two attacks, skipping any that come after the battle ends.
		/// </summary>
		public static void PlayRound()
		{
			Combat.readyToFight = false;
			// Offline the enemy rolls its own move and a host uses the move supplied from outside;
			// a joiner takes both moves and both pending charges from PreDefinedCombatResults.
			if (Combat.online == 0) {
				Combat.EnemyMove();
			} else if (Combat.online == 1) {
				Combat.enemyAttack = Combat.preDefinedEnemyMove;
			}
			if (Combat.online == 2) {
				Combat.enemyAttack = Combat.RequireKnownValue(PreDefinedCombatResults.hostMove);
				Combat.yourStoredAttack = PreDefinedCombatResults.joinStored;
				Combat.enemystoredAttack = PreDefinedCombatResults.hostStored;
			}
			// hostmove reports this side's move type: 10 when no move has PP, the pending charge
			// if there is one, otherwise the chosen move.
			if (Combat.selectedAttack == -1) {
				Combat.OBSend("hostmove", 10);
			} else if (Combat.yourStoredAttack != -1) {
				Combat.OBSend("hostmove", Combat.yourStoredAttack);
			} else {
				Combat.OBSend("hostmove", Main.creature.moves[Combat.selectedAttack].type);
			}
			Combat.OBSend("joinmove", Combat.enemyAttack);
			Combat.OBSend("hoststored", Combat.yourStoredAttack);
			Combat.OBSend("joinstored", Combat.enemystoredAttack);
			var playerFirst = false;
			if (Combat.online != 2) {
				// The chance to act first follows AGI: with player 30 and enemy 20, Next(50)
				// returns 0 to 49, and 31 of those values are at most 30, so the player leads 31
				// times in 50.
				playerFirst = Combat.random.Next(Main.creature.GetAGI() + Combat.enemy.GetAGI()) <= Main.creature.GetAGI();
				// A barrier move (type 11) goes first unless a charge is being released; when both
				// sides use one, the enemy check runs last and the enemy goes first.
				if (Combat.yourStoredAttack == -1) {
					if (Combat.selectedAttack > -1 && Combat.selectedAttack < Main.creature.moves.Count) {
						if (Main.creature.moves[Combat.selectedAttack].type == 11) {
							playerFirst = true;
						}
					}
				}
				if (Combat.enemyAttack == 11 && Combat.enemystoredAttack == -1) {
					playerFirst = false;
				}
			}
			if (Combat.online == 2) {
				// The joiner never rolls the order: this side sends 0 when it acts first, and case
				// 0 sets the joiner to go second.
				var order = Combat.RequireKnownValue(PreDefinedCombatResults.playerOrder);
				switch (order)
				{
					case 0:
						playerFirst = false;
						break;
					case 1:
						playerFirst = true;
						break;
				}
			}
			if (playerFirst) {
				Combat.OBSend("playerorder", 0);
			} else {
				Combat.OBSend("playerorder", 1);
			}
			Combat.DisplayText("[Turn " + Combat.turn + "]");
			// The enemy attacks first when the player does not lead; each later attack checks
			// combatOver, so a defeated creature does not act.
			if (playerFirst == false) {
				Combat.PerformAttack(Combat.enemy, Main.creature, Move.allMoves[Combat.enemyAttack]);
			}
			if (Combat.combatOver == false) {
				if (Combat.selectedAttack != -1) {
					if (Combat.yourStoredAttack != -1) {
						Combat.PerformAttack(Main.creature, Combat.enemy, Move.allMoves[Combat.yourStoredAttack]);
					} else {
						Combat.PerformAttack(Main.creature, Combat.enemy, Main.creature.moves[Combat.selectedAttack]);
					}
				} else {
					Combat.PerformAttack(Main.creature, Combat.enemy, Move.allMoves[10]);
				}
			}
			if (Combat.combatOver == false) {
				if (playerFirst) {
					Combat.PerformAttack(Combat.enemy, Main.creature, Move.allMoves[Combat.enemyAttack]);
				}
			}
			// Barriers last only for the round they are set in, which is why a barrier move acts
			// first.
			Combat.playerBarrier = false;
			Combat.enemyBarrier = false;
			// The turn count stops at the final turn, matching the number in the end-of-battle
			// message.
			if (Combat.combatOver == false) {
				Combat.turn++;
			}
			// The prompt is queued after all results, so it is shown last.
			Combat.DisplayText("(Press a key)");
			Combat.preDefinedEnemyMove = -1;
			if (Combat.online == 1) {
				Main.client.EndOfTurn();
			}
			PreDefinedCombatResults.Reset();
		}

		/// <summary>
		/// Chooses the enemy's move type: 10 when none of its moves has PP, the pending charge if
		/// one is stored, otherwise a random move with PP; the loop ends because total PP is
		/// positive.
		/// </summary>
		public static void EnemyMove()
		{
			var totalPP = 0;
			for (var index = 0; index < Combat.enemy.moves.Count; index++) {
				totalPP += Combat.enemy.moves[index].pp;
			}
			if (totalPP == 0) {
				Combat.enemyAttack = 10;
			} else {
				if (Combat.enemystoredAttack == -1) {
					Move chosenMove = default(Move);
					var chosen = false;
					while (!chosen) {
						chosenMove = Combat.enemy.moves[Combat.random.Next(Combat.enemy.moves.Count)];
						if (chosenMove.pp > 0) {
							chosen = true;
						}
					}
					Combat.enemyAttack = chosenMove.type;
				} else {
					Combat.enemyAttack = Combat.enemystoredAttack;
				}
			}
		}

		/// <summary>
		/// Applies one move from user to target: announces it, spends PP, rolls dodge and damage,
		/// applies the move's special effect and ends the battle when the target reaches 0 HP.
		/// Offline and as host each roll is made here and sent out, while a joiner reads each one
		/// from PreDefinedCombatResults.
		/// </summary>
		public static void PerformAttack(Creature user, Creature target, Move move)
		{
			var isPlayer = false;
			// The two sides are told apart by their pass value, not by argument position.
			if (user.pass == Main.creature.pass) {
				isPlayer = true;
			}
			// Sound commands are queued with the text so each sound plays with its line.
			Combat.DisplayText("/sfx:attack");
			switch (move.type)
			{
				case 12:
				case 13:
				case 14:
				case 15:
					// Charge moves are not announced when charging starts; only the release, with
					// a stored charge already set, is announced.
					if ((isPlayer && Combat.yourStoredAttack == -1) || (!isPlayer && Combat.enemystoredAttack == -1)) {
						break;
					}
					Combat.DisplayText(user.name + " uses " + move.name + "!");
					break;
				default:
					Combat.DisplayText(user.name + " uses " + move.name + "!");
					break;
			}
			var failed = false;
			if (Combat.online != 2) {
				bool freeMove;
				if (move.type == 10) {
					// Move 10 costs no PP unless the user is releasing a charge: for the player
					// this comes down to yourStoredAttack == -1, for the enemy to
					// enemystoredAttack == -1.
					freeMove = (!isPlayer || Combat.yourStoredAttack == -1) && (isPlayer || Combat.enemystoredAttack == -1);
				} else {
					freeMove = false;
				}
				if (freeMove == false) {
					// The spent PP is written back into each list entry with the same move type;
					// at 0 PP the move fails instead.
					if (move.pp > 0) {
						move.pp--;
						for (var moveIndex = 0; moveIndex < user.moves.Count; moveIndex++) {
							if (user.moves[moveIndex].type == move.type) {
								user.moves[moveIndex] = move;
							}
						}
					} else {
						failed = true;
					}
				}
			}
			if (Combat.online == 2) {
				// A joiner takes PP and failure, and later every roll, from the host's results
				// instead of computing them.
				Main.creature.ChangePP(Combat.RequireKnownValue(PreDefinedCombatResults.joinMove), PreDefinedCombatResults.joinPP);
				Combat.enemy.ChangePP(Combat.RequireKnownValue(PreDefinedCombatResults.hostMove), PreDefinedCombatResults.hostPP);
				if (isPlayer && Combat.RequireKnownValue(PreDefinedCombatResults.joinFailure) == 1) {
					failed = true;
				}
				if (!isPlayer && Combat.RequireKnownValue(PreDefinedCombatResults.hostFailure) == 1) {
					failed = true;
				}
			}
			if (Combat.selectedAttack != -1) {
				Combat.OBSend("hostpp", Main.creature.moves[Combat.selectedAttack].pp);
			}
			for (var enemyMoveIndex = 0; enemyMoveIndex < Combat.enemy.moves.Count; enemyMoveIndex++) {
				if (Combat.enemy.moves[enemyMoveIndex].type == Combat.enemyAttack) {
					Combat.OBSend("joinpp", Combat.enemy.moves[enemyMoveIndex].pp);
				}
			}
			var failFlag = 0;
			if (failed) {
				failFlag = 1;
			}
			if (isPlayer) {
				Combat.OBSend("hostfail", failFlag);
			} else {
				Combat.OBSend("joinfail", failFlag);
			}
			if (failed) {
				Combat.DisplayText("...out of PP!");
				Combat.UseUpRelease(isPlayer, move);
			} else {
				var dodged = false;
				if (Combat.online != 2) {
					// Dodge chance scales with target AGI over user AGI: dodgechance 0.1 with AGI
					// 30 against 20 gives 0.1 × 1.5 = 0.15.
					if (Combat.random.NextDouble() < move.dodgechance * ((float) target.GetAGI() / user.GetAGI())) {
						dodged = true;
					}
					switch (move.type)
					{
						case 12:
						case 13:
						case 14:
						case 15:
							// A charge move that is only starting cannot be dodged.
							if ((Combat.yourStoredAttack == -1 && isPlayer) || (Combat.enemystoredAttack == -1 && !isPlayer)) {
								dodged = false;
							}
							break;
					}
				}
				if (Combat.online == 2) {
					if (isPlayer && Combat.RequireKnownValue(PreDefinedCombatResults.joinMissed) == 1) {
						dodged = true;
					}
					if (!isPlayer && Combat.RequireKnownValue(PreDefinedCombatResults.hostMissed) == 1) {
						dodged = true;
					}
				}
				var missFlag = 0;
				if (dodged) {
					missFlag = 1;
				}
				if (isPlayer) {
					Combat.OBSend("hostmiss", missFlag);
				} else {
					Combat.OBSend("joinmiss", missFlag);
				}
				// A dodged release still uses up the stored charge through UseUpRelease.
				if (dodged) {
					Combat.UseUpRelease(isPlayer, move);
					Combat.DisplayText("/sfx:dodge");
					if (move.damageType != DamageType.None) {
						Combat.DisplayText("But " + target.name + " avoided the attack!");
					} else {
						Combat.DisplayText("But nothing happened!");
					}
				}
				if (dodged == false) {
					var damage = 0;
					if (Combat.online != 2) {
						// The multiplier gains 0.25 when the move shares the user's non-NORMAL
						// element, then is multiplied by 1.5 for advantage and by 0.66 for
						// resistance; with both same element and advantage it is 1.25 × 1.5 =
						// 1.875.
						float multiplier = 1;
						if (move.element == user.element && user.element != Element.NORMAL) {
							multiplier += 0.25f;
						}
						if (Main.ElementalAdvantage(move.element, target.element)) {
							multiplier *= 1.5f;
						}
						if (Main.ElementalResistance(move.element, target.element)) {
							multiplier *= 0.66f;
						}
						float attack = user.GetATK();
						if (move.damageType == DamageType.Special) {
							attack = user.GetSPC();
						}
						// Raw damage is move.damage × multiplier × attack × 0.00625 times a random
						// factor in (1 - variation/2, 1 + variation/2]; damage 40, multiplier 1
						// and attack 100 give 25 before that factor.
						damage = (int) Math.Round(move.damage * multiplier * attack * 0.00625 * (1 + move.variation / 2f - Combat.random.NextDouble() * move.variation));
						float defense = 0;
						if (move.damageType == DamageType.Physical) {
							defense = target.GetDEF();
						} else if (move.damageType == DamageType.Special) {
							defense = (target.GetDEF() + target.GetSPC()) / 2;
						} else {
							defense = 0;
						}
						// Defense takes off sqrt(80 × defense) × 0.1: with 25 raw and defense 45,
						// sqrt(3600) = 60 removes 6, leaving 19. Results below zero become 0, and
						// moves with no damage type face no defense.
						damage = (int) Math.Round(damage - (float) Math.Sqrt(80 * defense) * 0.1f);
						if (damage < 0) {
							damage = 0;
						}
					}
					// The first use of a charge move stores its type and deals nothing; next round
					// ShowAttacks releases it automatically.
					var charging = false;
					switch (move.type)
					{
						case 12:
						case 13:
						case 14:
						case 15:
							if (Combat.yourStoredAttack == -1 && isPlayer) {
								Combat.yourStoredAttack = move.type;
								damage = 0;
								charging = true;
							} else if (Combat.enemystoredAttack == -1 && isPlayer == false) {
								Combat.enemystoredAttack = move.type;
								damage = 0;
								charging = true;
							}
							break;
					}
					if (Combat.online == 2) {
						if (isPlayer) {
							damage = Combat.RequireKnownValue(PreDefinedCombatResults.joinDamage);
						}
						if (!isPlayer) {
							damage = Combat.RequireKnownValue(PreDefinedCombatResults.hostDamage);
						}
					}
					if (isPlayer) {
						Combat.OBSend("hostdamage", damage);
					} else {
						Combat.OBSend("joindamage", damage);
					}
					if (move.damageType != DamageType.None) {
						// A barrier blocks only damaging moves and only those from the other side.
						if ((isPlayer && Combat.enemyBarrier) || (!isPlayer && Combat.playerBarrier)) {
							damage = 0;
							Combat.DisplayText(target.name + "'s BARRIER blocks the attack!");
						}
					}
					target.HP -= damage;
					// HP travels inside the command so the bars change when this line is reached;
					// the value can be negative here and is clamped in HandleCommand.
					Combat.DisplayText("/updatehp:" + Main.creature.HP + ":" + Combat.enemy.HP);
					if (damage != 0) {
						Combat.DisplayText("/sfx:hit");
						Combat.DisplayText(Convert.ToString(damage) + " damage dealt to " + target.name + "!");
					} else if (damage == 0 && (move.damageType == DamageType.Physical || move.damageType == DamageType.Special)) {
						if (charging) {
							Combat.DisplayText(user.name + " is charging an attack!");
						} else {
							Combat.DisplayText("No damage was dealt!");
						}
					}
					switch (move.type)
					{
						case 8:
							user.HP = user.GetMaxHP();
							Combat.DisplayText("/updatehp:" + Main.creature.HP + ":" + Combat.enemy.HP);
							Combat.DisplayText(user.name + " was fully healed!");
							break;
						case 9:
							// Setting a move's PP to zero disables it until its PP rises again,
							// which move 10 can do.
							var disabledIndex = 0;
							if (Combat.online != 2) {
								disabledIndex = Combat.random.Next(target.moves.Count);
							}
							if (Combat.online == 2) {
								if (isPlayer) {
									disabledIndex = Combat.RequireKnownValue(PreDefinedCombatResults.joinDisabled);
								}
								if (!isPlayer) {
									disabledIndex = Combat.RequireKnownValue(PreDefinedCombatResults.hostDisabled);
								}
							}
							if (isPlayer) {
								Combat.OBSend("hostdisabled", disabledIndex);
							} else {
								Combat.OBSend("joindisabled", disabledIndex);
							}
							// A creature that has forgotten every move has nothing to disable.
							if (target.moves.Count > 0) {
								var disabledMove = target.moves[disabledIndex];
								disabledMove.pp = 0;
								target.moves[disabledIndex] = disabledMove;
								Combat.DisplayText(target.name + "'s " + disabledMove.name + " was disabled!");
							}
							break;
						case 10:
							// Move 10 returns one PP to a random move of the user, whatever that
							// move's current PP.
							var recoverIndex = 0;
							if (Combat.online != 2) {
								recoverIndex = Combat.random.Next(user.moves.Count);
							}
							if (Combat.online == 2) {
								if (isPlayer) {
									recoverIndex = Combat.RequireKnownValue(PreDefinedCombatResults.joinRecover);
								}
								if (!isPlayer) {
									recoverIndex = Combat.RequireKnownValue(PreDefinedCombatResults.hostRecover);
								}
							}
							if (isPlayer) {
								Combat.OBSend("hostrecover", recoverIndex);
							} else {
								Combat.OBSend("joinrecover", recoverIndex);
							}
							// Likewise it has no move to win PP back for.
							if (user.moves.Count > 0) {
								var recoveredMove = user.moves[recoverIndex];
								recoveredMove.pp++;
								user.moves[recoverIndex] = recoveredMove;
							}
							Combat.DisplayText(user.name + " tries to focus!");
							break;
						case 11:
							// The barrier holds until PlayRound clears it at the end of the round.
							if (isPlayer) {
								Combat.playerBarrier = true;
							} else {
								Combat.enemyBarrier = true;
							}
							Combat.DisplayText(user.name + " has set up a BARRIER!");
							break;
						case 12:
						case 13:
						case 14:
						case 15:
							// A release that hits clears the stored charge, so the next turn asks
							// for input again.
							if (charging == false) {
								if (isPlayer) {
									Combat.yourStoredAttack = -1;
								} else {
									Combat.enemystoredAttack = -1;
								}
							}
							break;
					}
					// HP is clamped only after the /updatehp text above was built; winner is true
					// when the user is the player's creature.
					if (target.HP <= 0) {
						target.HP = 0;
						Combat.CombatOver(user == Main.creature);
					}
				}
			}
		}

		/// <summary>
		/// A release that fails or is dodged still uses up the stored attack of its side.
		/// </summary>
		static void UseUpRelease(bool isPlayer, Move move)
		{
			// The charge is cleared only when the move is the stored one, so a failed ordinary
			// move leaves a pending charge in place.
			if (isPlayer && move.type == Combat.yourStoredAttack) {
				Combat.yourStoredAttack = -1;
			} else if (!isPlayer && move.type == Combat.enemystoredAttack) {
				Combat.enemystoredAttack = -1;
			}
		}

		/// <summary>
		/// A line that arrives while another is on screen is queued; otherwise a command runs at
		/// once, and text clears the history and starts typing.
		/// </summary>
		public static void DisplayText(string text)
		{
			if (Combat.targetCombatText != "") {
				Combat.backLog.Add(text);
			} else {
				if (text.StartsWith("/")) {
					Combat.HandleCommand(text);
				} else {
					Combat.ResetDisplayed();
					Combat.combatText.text = "";
					Combat.targetCombatText = text;
					Combat.lettersDisplayed = 0;
					Combat.textwait = 0;
				}
			}
		}

		/// <summary>
		/// A key press advances the text until /combatover has run, then leaves the battle for the
		/// main menu.
		/// </summary>
		public static void Confirm()
		{
			if (Combat.combatFullyOver == false) {
				Combat.NextText();
			} else {
				Input.inputMode = Input.InputMode.Ignore;
				SpriteEngine.Nuke();
				Combat.targetCombatText = "";
				Combat.textwait = 0;
				Combat.lettersDisplayed = 0;
				Menu.OpenMenu(Main.Menus.Main);
			}
		}

		/// <summary>
		/// With the queue empty the round's messages are done and the buttons return; otherwise the
		/// current line moves into the history, which is trimmed to four, and the next queued entry
		/// starts.
		/// </summary>
		public static void NextText()
		{
			if (Combat.backLog.Count == 0) {
				Combat.ResetDisplayed();
				Combat.targetCombatText = "";
				Combat.lettersDisplayed = 0;
				ShowAttacks();
			} else {
				var nextLine = Combat.backLog[0];
				Combat.backLog.RemoveAt(0);
				if (nextLine.StartsWith("/")) {
					Combat.HandleCommand(nextLine);
				} else {
					Combat.displayedLines.Add(Combat.targetCombatText);
					if (Combat.displayedLines.Count > 4) {
						Combat.displayedLines.RemoveAt(0);
					}
					Combat.targetCombatText = nextLine;
					Combat.lettersDisplayed = 0;
					Combat.textwait = 0;
				}
			}
		}

		/// <summary>
		/// Commands are split on ':', and a name not listed does nothing. After any command, a
		/// non-empty queue is advanced straight away, so commands take no screen time.
		/// </summary>
		public static void HandleCommand(string command)
		{
			var parts = command.Split(':');
			switch (parts[0])
			{
				case "/updatehp":
					var hpOne = Convert.ToInt32(parts[1]);
					var hpTwo = Convert.ToInt32(parts[2]);
					if (hpOne < 0) {
						hpOne = 0;
					}
					if (hpTwo < 0) {
						hpTwo = 0;
					}
					Combat.UpdateHP(hpOne, hpTwo);
					break;
				case "/combatover":
					// "yes" hides the enemy sprite after a win; any other value hides the
					// player's.
					if (parts[1] == "yes") {
						Combat.creatureTwoSprite.enabled = false;
					} else {
						Combat.creatureOneSprite.enabled = false;
					}
					// Set only when this command is reached in the text, so the ending lines are
					// shown before Confirm leaves the battle.
					Combat.combatFullyOver = true;
					break;
					
				case "/sfx":
					Audio.PlaySound(parts[1]);
					break;
				case "/music":
					Audio.PlayMusic(parts[1], false);
					break;
			}
			if (Combat.backLog.Count > 0) {
				NextText();
			}
		}

		/// <summary>
		/// Queues the ending commands and text; a winner gains EXP equal to the enemy's totalEXP
		/// unless the match is friendly. combatOver stops any further attack this round.
		/// </summary>
		public static void CombatOver(bool winner)
		{
			combatOver = true;
			if (winner) {
				DisplayText("/combatover:yes");
				DisplayText("/music:EVOLUTION VICTORY");
				DisplayText(enemy.name + " was defeated!");
				DisplayText("[Battle ended after " + turn + " turns.]");
				if (friendly == false) {
					var gained = Main.creature.GainExperience(Combat.enemy.totalEXP);
					Combat.DisplayText(Main.creature.name + " gained " + gained + " EXP!");
				} else {
					Combat.DisplayText("No experience was gained in this friendly match.");
				}
			} else {
				Combat.DisplayText("/combatover:no");
				Combat.DisplayText("/music:EVOLUTION LOSS");
				Combat.DisplayText(Main.creature.name + " was defeated!");
				Combat.DisplayText("[Battle ended after " + Combat.turn + " turns.]");
			}
			Main.SendCreature();
		}

		/// <summary>
		/// Each frame this types letters at Main.textSpeed per second, advances the queue after
		/// maxTextwait, redraws the history plus the typed part, scrolls the background and sends
		/// keep-alives when online.
		/// </summary>
		public static void Update(GameTime gameTime)
		{
			Combat.lettersDisplayed += Main.textSpeed * (float) gameTime.ElapsedGameTime.TotalSeconds;
			// Capping the count keeps the Substring below within the line's length.
			if (Combat.lettersDisplayed > Combat.targetCombatText.Length) {
				Combat.lettersDisplayed = Combat.targetCombatText.Length;
			}
			Combat.textwait += (int) gameTime.ElapsedGameTime.TotalMilliseconds;
			if (Combat.backLog.Count > 0 && Combat.textwait > Combat.maxTextwait) {
				NextText();
			}
			Combat.combatText.text = "";
			for (var index = 0; index < Combat.displayedLines.Count; index++) {
				Combat.combatText.text += Combat.displayedLines[index] + "\n";
			}
			Combat.combatText.text += Combat.targetCombatText.Substring(0, (int) Math.Floor(Combat.lettersDisplayed));
			if (Combat.background1 != null && Combat.background2 != null) {
				// Only whole pixels are moved and the rest carries over: at 90 pixels per second
				// and 60 frames per second each frame adds 1.5, so the steps alternate 1 and 2.
				var moveOne = (float) gameTime.ElapsedGameTime.TotalSeconds * BACKGROUND_MOVE_SPEED + remainder1;
				var stepOne = (float) Math.Floor(moveOne);
				remainder1 = moveOne - stepOne;
				var moveTwo = (float) gameTime.ElapsedGameTime.TotalSeconds * BACKGROUND_MOVE_SPEED + remainder2;
				var stepTwo = (float) Math.Floor(moveTwo);
				remainder2 = moveTwo - stepTwo;
				Combat.background1.SetX(Combat.background1.position.X - stepOne);
				Combat.background2.SetX(Combat.background2.position.X - stepTwo);
				// The two 800-pixel tiles start at x 0 and 800; a tile that has fully left the
				// screen jumps 1600 to the right, behind the other.
				if (Combat.background1.position.X <= -800) {
					Combat.background1.SetX(Combat.background1.position.X + 1600);
				}
				if (Combat.background2.position.X <= -800) {
					Combat.background2.SetX(Combat.background2.position.X + 1600);
				}
			}
			if (Combat.online != 0) {
				Combat.keepAliveTimer += (int) gameTime.ElapsedGameTime.TotalMilliseconds;
				if (Combat.keepAliveTimer > 1000) {
					Main.client.KeepAlive();
					Combat.keepAliveTimer = 0;
				}
			}
		}
	}
}
