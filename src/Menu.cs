/*
 * Builds and runs the game's menu screens, all as static state. OpenMenu reads Main.currentMenu,
 * recreates the two scrolling background sprites, and fills menuElements with side-menu buttons,
 * explanation text or a text-entry prompt. It can also draw presentedCreature's panel.
 * MoveSelection, Confirm and Cancel move between screens, usually by calling CloseMenu before
 * OpenMenu(menu). ShowNotification lays a modal box over the menu, and ConfirmNotification or
 * CancelNotification act on notificationReason, for example by learning or forgetting moves and
 * traits and sending the creature. Update scrolls the backgrounds, mirrors typed text into the
 * prompt and sends keep-alives while hosting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VBXSE;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DIGIEVO
{
    /// <summary>
    /// Handles menu presentation and logic
    /// </summary>
    public static class Menu
    {
        /// <summary>
        /// Both names go to CreateSideMenu as one multi-sprite per button. Image index 0 is the
        /// passive look and index 1 is the active one, and UpdateSelected switches between them.
        /// </summary>
        public const string SPRITE_BUTTON_PASSIVE = "AttackButtonPassive";
        public const string SPRITE_BUTTON_ACTIVE = "AttackButtonActive";

        /// <summary>
        /// This is the number of pixels per second the backgrounds move left in Update. At 60
        /// frames per second that is 0.5 pixel a frame, so the whole-pixel steps come from the
        /// remainder fields.
        /// </summary>
        public const float BACKGROUND_MOVE_SPEED = 30f;

        /// <summary>
        /// Current selected button
        /// </summary>
        public static int selectedButton = 0;

        /// <summary>
        /// Holds every object the open screen creates except the creature panel and the
        /// notification, so CloseMenu can erase them in one loop. OpenMenu replaces it with a new
        /// empty list.
        /// </summary>
        public static List<GObject> menuElements;

        /// <summary>
        /// Button sprites in display order. Index i matches buttonTexts[i] and, on the Moves and
        /// Traits screens, presentedCreature's move or trait i. The last entry is always the (BACK)
        /// button.
        /// </summary>
        public static List<Sprite> buttons;

        public static List<GText> buttonTexts;

        /// <summary>
        /// Throughout the class this is compared by pass with Main.creature to tell the player's
        /// own creature from another one. A different pass turns on the evolve background, greyed
        /// buttons, evolve costs and the learn prompts.
        /// </summary>
        public static Creature presentedCreature = null;

        /// <summary>
        /// Kept separate from menuElements so PresentCreature can redraw the panel alone.
        /// EraseCreature erases these objects, both before each redraw and from CloseMenu.
        /// </summary>
        public static List<GObject> creaturePresentationObjects = null;

        /// <summary>
        /// The prompt line on the code and name entry screens. While one of those menus is open,
        /// Update rewrites it from Input.enteredText, adding a trailing underscore as a cursor.
        /// </summary>
        public static GText spriteText = null;

        /// <summary>
        /// When true, the Profile screen offers EVOLVE buttons and the Moves and Traits screens of
        /// another creature allow learning. When false, those buttons are greyed.
        /// </summary>
        public static bool mayEvolve = false;

        /// <summary>
        /// Confirm resets this to -1 before each code request and then reads it in a polling loop.
        /// The loop ends early only if the value is changed outside that loop while it sleeps.
        /// </summary>
        public static int creatureRequestStatus = -1;

        /// <summary>
        /// Timer for sending keep-alives while hosting.
        /// </summary>
        public static int keepAliveTimer = 0;

        /// <summary>
        /// On the Moves and Traits screens these show the selected entry's name and its details.
        /// UpdateSelected fills them and skips them while they are null.
        /// </summary>
        public static GText moveName = null;
        public static GText moveExpl = null;

        /// <summary>
        /// ShowNotification saves the input mode here, and both notification handlers put it back.
        /// Only one level is kept.
        /// </summary>
        public static Input.InputMode previousInput = Input.InputMode.VerticalMenu;

        /// <summary>
        /// The reason the current notification was opened. ConfirmNotification and
        /// CancelNotification branch on it.
        /// </summary>
        public static Menu.NotificationReason notificationReason = NotificationReason.None;
        /// <summary>
        /// The overlay box and its text. They are not in menuElements, so only the notification
        /// handlers erase them.
        /// </summary>
        public static Sprite notificationSprite = null;
        public static GText notificationGText = null;

        /// <summary>
        /// Two copies of one background image placed 800 pixels apart. Update scrolls both left and
        /// moves each one 1600 pixels right once it reaches -800, so together they form a
        /// continuous strip.
        /// </summary>
        public static Sprite background1;
        public static Sprite background2;

        //Left overs from moving the background slowly.
        private static float remainder1 = 0f;
        /// <summary>
        /// Both remainders start at zero and receive the same elapsed time every frame. They
        /// therefore stay equal and the two backgrounds move by the same whole pixels, keeping
        /// their 800-pixel spacing.
        /// </summary>
        private static float remainder2 = 0f;

        /// <summary>
        /// ConfirmNotification acts on ConfirmForget, ConfirmErase, ConfirmLearnMove,
        /// ConfirmLearnTrait, FatalError and the two Final values. CancelNotification acts only on
        /// the two learn values. None and Joining only close the box.
        /// </summary>
        public enum NotificationReason
        {
            None,//Confirming that we'll do nothing.
            ConfirmLearnMove,//Confirm learning a new move.
            ConfirmForget,//Confirm forgetting a move.
            FatalError,//Quit the game entirely after the confirmation.
            ConfirmLearnTrait,//Confirm learning a trait.
            ConfirmLearnMoveFinal,//Final message after learning a move.
            ConfirmLearnTraitFinal,//Final message after learning a trait.
            ConfirmErase,//Confirm erasing a trait.
            Joining,//Currently connecting to something.
        }

        /// <summary>
        /// Starts a new menu
        /// </summary>
        public static void OpenMenu(Main.Menus menu)
        {
            // currentMenu must be set first, because the parameterless OpenMenu chooses everything
            // from it.
            Main.currentMenu = menu;
            OpenMenu();
        }

        /// <summary>
        /// Opens the menu
        /// </summary>
        public static void OpenMenu()
        {
            // Every open starts at the first button in vertical menu input.
            selectedButton = 0;
            Input.inputMode = Input.InputMode.VerticalMenu;
            // The old lists are replaced, not erased. Callers therefore run CloseMenu first;
            // otherwise the previous screen's objects stay drawn with no reference to them left
            // here.
            menuElements = new List<GObject>();
            buttons = new List<Sprite>();
            buttonTexts = new List<GText>();
            // Entry and explanation screens clear presentMyCreature so no panel is drawn. Moves
            // and Traits clear presentEnemyStats, so the panel shows only the sprite, name and
            // code.
            bool presentMyCreature = true;
            bool presentEnemyStats = true;

            // The backgrounds are recreated on every open so their image can switch between the
            // normal and evolve versions. The previous pair is erased first.
            SpriteEngine.EraseGObject(background1);
            SpriteEngine.EraseGObject(background2);

            //Use the special background if we can evolve.
            bool evolveBackground = false;
            // Profile always uses the evolve background. Moves and Traits use it only for a
            // presented creature whose pass differs from the player's. Every other menu keeps the
            // normal one.
            switch(Main.currentMenu)
            {
                case Main.Menus.Profile:
                    evolveBackground = true;
                    break;
                case Main.Menus.Moves:
                case Main.Menus.Traits:
                    evolveBackground = false;
                    // This check comes first because presentedCreature starts out null.
                    if (presentedCreature != null)
                        if (presentedCreature.pass != Main.creature.pass)
                            evolveBackground = true;
                    break;
            }
            if (evolveBackground)
            {
                // The second copy starts at x 800, the same spacing that the wrap in Update keeps.
                background1 = SpriteEngine.CreateSprite("backgroundEvo", 0, 0);
                background2 = SpriteEngine.CreateSprite("backgroundEvo", 800, 0);
            }
            else
            {
                background1 = SpriteEngine.CreateSprite("background", 0, 0);
                background2 = SpriteEngine.CreateSprite("background", 800, 0);
            }
            // Depths 500 and 501 are the highest set in this class, far from the negative depths
            // used for the explanation box and the notification.
            background1.depth = 500f;
            background2.depth = 501f;


            switch (Main.currentMenu)
            {
                case Main.Menus.Main:
                    // Returning to the main menu resets the battle flags: online goes to 0 and
                    // auto is switched off. The player's creature is fully healed and becomes
                    // presentedCreature, so the panel shows the player's stats.
                    Combat.online = 0;
                    Combat.auto = false;
                    Main.creature.FullHeal();
                    presentedCreature = Main.creature;
                    // The order of these labels is a contract. Confirm's Main case switches on
                    // selectedButton 0 to 8, and Cancel treats index 8 as EXIT.
                    CreateSideMenu(new string[] { "LOCAL BATTLE", "RANDOM BATTLE", "CUSTOM BATTLE", "AUTO BATTLE", "ONLINE BATTLE", "EVOLVE", "LIST MOVES", "LIST TRAITS", "EXIT" 
                                                });
                    break;
                case Main.Menus.ListOfEnemies:
                    // Confirm maps these entries by their label text, not by index. A renamed
                    // label without a matching change there falls back to the training dummy.
                    // (BACK) must stay last because Confirm checks buttons.Count - 1.
                    CreateSideMenu(new string[] { "DUMMY", "DISABLER", "FIGHTER", "ELEMENTAL", "DUMMY EX", "DISABLER EX", "FIGHTER EX", "ELEMENTAL EX", "(BACK)" 
                                                });
                    break;
                case Main.Menus.Profile:
                    // Both versions have three buttons at the same indices. Confirm opens Moves,
                    // Traits or cancels by index, and mayEvolve then decides whether learning is
                    // possible.
                    if (mayEvolve)
                    {
                        CreateSideMenu(new string[] { "EVOLVE MOVES", "EVOLVE TRAITS", "(BACK)" });
                    }
                    else
                    {
                        CreateSideMenu(new string[] { "VIEW MOVES", "VIEW TRAITS", "(BACK)" });
                    }
                    break;
                case Main.Menus.EvolveKey:
                    presentMyCreature = false;
                    // Explanation lines start at y 100 and are 40 pixels apart, so these three
                    // lines end at y 180, above the prompt at y 280.
                    PrintExplanation(new string[] {
                        "To EVOLVE your CREATURE, you will need to obtain the CODE",
                        "of another player's CREATURE. You will then be able to spend",
                        "EXP to evolve one of that CREATURE's MOVEs or TRAITs."
                    });
                    // The x is 400 minus 38 × 8 = 304, which gives 96.
                    menuElements.Add(SpriteEngine.CreateGText("Please enter the CODE to EVOLVE with:", 400 - 38 * 8, 280));

                    // Starts as the bare cursor at x 392, which is 400 - (0 + 1) × 8, the same x
                    // Update computes for empty input.
                    spriteText = SpriteEngine.CreateGText("_", 392, 320);
                    menuElements.Add(spriteText);
                    Input.StartTextEntry();
                    break;
                case Main.Menus.CustomBattle:
                    presentMyCreature = false;
                    // Same layout as the EvolveKey screen. Confirm's CustomBattle case reads
                    // Input.enteredText as the code to request.
                    PrintExplanation(new string[] 
                    { "Enter a CREATURE's CODE here to have a friendly battle with",
                      "that CREATURE. Friendly battles do not earn you any EXP." 
                    });
                    menuElements.Add(SpriteEngine.CreateGText("Please enter the CODE to battle with:", 400 - 38 * 8, 280));

                    spriteText = SpriteEngine.CreateGText("_", 392, 320);
                    menuElements.Add(spriteText);
                    Input.StartTextEntry();
                    break;
                case Main.Menus.AutoBattle:
                    presentMyCreature = false;
                    // Four explanation lines end at y 220. For this screen Confirm sets
                    // Combat.auto as well as Combat.friendly.
                    PrintExplanation(new string[] 
                    { "AUTO BATTLES let you have a battle where both sides",
                      "pick their moves randomly.",
                      "Enter a CREATURE's CODE here to have a friendly battle with",
                      "that CREATURE. Friendly battles do not earn you any EXP." 
                    });
                    menuElements.Add(SpriteEngine.CreateGText("Please enter the CODE to battle with:", 400 - 38 * 8, 280));

                    spriteText = SpriteEngine.CreateGText("_", 392, 320);
                    menuElements.Add(spriteText);
                    Input.StartTextEntry();
                    break;
                case Main.Menus.NameCreature:
                    presentMyCreature = false;
                    PrintExplanation(new string[] 
                    { "Welcome to the DIGIEVO system. In the DIGIEVO system you",
                      "will control a CREATURE in battle and help it EVOLVE",
                      "using CODEs gained from other players. Before you start,",
                      "please give your CREATURE a NAME."
                    });
                    // The offset here is 39 × 8 = 312, which gives x 88. Cancel on this screen
                    // quits the game, and Confirm accepts only non-empty text.
                    menuElements.Add(SpriteEngine.CreateGText("Please enter the NAME of your CREATURE:", 400 - 39 * 8, 280));

                    spriteText = SpriteEngine.CreateGText("_", 392, 320);
                    menuElements.Add(spriteText);
                    Input.StartTextEntry();
                    break;

                case Main.Menus.Moves:
                    presentEnemyStats = false;
                    // Each label is the name followed by max PP; a move named Tackle with maxPP 20
                    // appears as "Tackle (20)". The (BACK) entry added last makes buttons.Count
                    // one more than moves.Count, and UpdateSelected and Confirm rely on that to
                    // tell the back button from a move.
                    List<string> moveText = new List<string>();
                    for (int i = 0; i < presentedCreature.moves.Count; i++)
                    {
                        moveText.Add(presentedCreature.moves[i].name + " (" + presentedCreature.moves[i].maxPP + ")");
                    }
                    moveText.Add("(BACK)");
                    CreateSideMenu(moveText.ToArray());

                    // The explanation box and its texts are created after CreateSideMenu.
                    // CreateSideMenu's own UpdateSelected call runs before these texts exist, so
                    // UpdateSelected is called again below to fill them.
                    Sprite explBg = SpriteEngine.CreateSprite("explanation", 0, 0);
                    // The box sits at depth -200 and its two texts at -250.
                    explBg.depth = -200f;
                    menuElements.Add(explBg);
                    menuElements.Add(moveName = SpriteEngine.CreateGText("", 20, 340));
                    moveName.depth = -250f;
                    menuElements.Add(moveExpl = SpriteEngine.CreateGText("", 20, 400));
                    moveExpl.depth = -250f;

                    UpdateSelected();
                    break;
                case Main.Menus.Traits:
                    presentEnemyStats = false;
                    // Same structure as the Moves screen, but the labels show only the trait name.
                    List<string> traitText = new List<string>();
                    for (int i = 0; i < presentedCreature.traits.Count; i++)
                    {
                        traitText.Add(presentedCreature.traits[i].name);
                    }
                    traitText.Add("(BACK)");
                    CreateSideMenu(traitText.ToArray());

                    Sprite explBg1 = SpriteEngine.CreateSprite("explanation", 0, 0);
                    explBg1.depth = -200f;
                    menuElements.Add(explBg1);
                    menuElements.Add(moveName = SpriteEngine.CreateGText("", 20, 340));
                    moveName.depth = -250f;
                    menuElements.Add(moveExpl = SpriteEngine.CreateGText("", 20, 400));
                    moveExpl.depth = -250f;

                    UpdateSelected();
                    break;

                case Main.Menus.OnlineBattle:
                    // Confirm maps index 0 to hosting with Combat.online 1, index 1 to joining
                    // with 2, and index 2 back to the main menu with 0.
                    CreateSideMenu(new string[] {  "CREATE", 
                                                    "JOIN",
                                                    "(BACK)" 
                                                });
                    break;
                case Main.Menus.Joining:
                    presentMyCreature = false;
                    PrintExplanation(new string[] 
                    { "ONLINE BATTLE allows you to battle another player directly",
                      "in real-time. The other player will need to CREATE a game",
                      "and you can join by entering that player's CODE." 
                    });
                    // The offset here is 51 × 7 = 357, which gives x 43. It uses 7 per character
                    // rather than the 8 used on the other prompts.
                    menuElements.Add(SpriteEngine.CreateGText("Please enter the CODE of the player to battle with:", 400 - 51 * 7, 280));

                    spriteText = SpriteEngine.CreateGText("_", 392, 320);
                    menuElements.Add(spriteText);
                    Input.StartTextEntry();
                    break;

                case Main.Menus.Hosting:
                    // Hosting starts as soon as the screen opens. While the menu stays on Hosting,
                    // Update sends keep-alives, and Cancel calls QuitHosting before going back.
                    Main.client.StartHosting();
                    presentMyCreature = false;
                    // The code shown is Main.creature.code, which the joining player types into
                    // the Joining screen.
                    PrintExplanation(new string[] 
                    { "Now waiting for the other player to join.",
                      "",
                      "Your CODE is:",
                      Main.creature.code,
                      "",
                      "Give this CODE to the player to battle with to let",
                      "him enter the code to start the ONLINE BATTLE.",
                      "",
                      "Press X to stop waiting."
                    });
                    // The vertical menu input set above lets the X key reach Cancel, which stops
                    // hosting.
                    break;
            }
            // presentedCreature is drawn, which on the Moves and Traits screens of another
            // creature is that creature rather than the player's.
            if (presentMyCreature)
                PresentCreature(presentEnemyStats);
        }

        /// <summary>
        /// Prints lines of an explanation in the middle of the screen
        /// </summary>
        public static void PrintExplanation(string[] lines, int verticalStart = 100)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                // Each line is centred on x 400 at 6.5 pixels per character, floored. A
                // 60-character line starts at 400 - 390 = 10, and a 7-character line at 400 - 45 =
                // 355. Rows are 40 pixels apart starting at y 100.
                menuElements.Add(SpriteEngine.CreateGText(lines[i], 400 - (int)Math.Floor((lines[i].Length * 6.5f)), 100 + 40 * i));
            }
        }

        /// <summary>
        /// Presents the current creature
        /// </summary>
        public static void PresentCreature(bool stats = true)
        {
            // Erasing first stops repeated calls from stacking panels, and the list is then
            // replaced with a new one.
            EraseCreature();

            creaturePresentationObjects = new List<GObject>();

            // Text is centred on startX + 64 = 214 at 8 pixels per character, so a four-letter
            // name starts at 214 - 32 = 182.
            int startX = 150;
            // With a null presentedCreature the list stays empty and nothing is drawn.
            if(presentedCreature != null)
            {
                creaturePresentationObjects.Add(presentedCreature.CreateSprite(startX, 120));
                creaturePresentationObjects.Add(SpriteEngine.CreateGText(presentedCreature.name, startX + 64 - presentedCreature.name.Length * 8, 90));
                // "CODE:" has five characters, so its x is 214 - 40 = 174, matching the centring
                // used for the other lines.
                creaturePresentationObjects.Add(SpriteEngine.CreateGText("CODE:", startX + 64 - 40, 250));
                creaturePresentationObjects.Add(SpriteEngine.CreateGText(presentedCreature.code, startX + 64 - presentedCreature.code.Length * 8, 280));

                int yStart = 340;
                int gap = 30;
                // Eight lines start at y 340 with 30-pixel gaps, so the last one, POWER RATING,
                // lands at 340 + 210 = 550.
                if (stats)
                {
                    AddCreatureLine("Element: " + Convert.ToString(presentedCreature.element), startX, yStart);
                    AddCreatureLine("HP: " + presentedCreature.GetMaxHP(), startX, yStart + gap);
                    AddCreatureLine("ATK: " + presentedCreature.GetATK(), startX, yStart + gap * 2);
                    AddCreatureLine("DEF: " + presentedCreature.GetDEF(), startX, yStart + gap * 3);
                    AddCreatureLine("SPC: " + presentedCreature.GetSPC(), startX, yStart + gap * 4);
                    AddCreatureLine("AGI: " + presentedCreature.GetAGI(), startX, yStart + gap * 5);
                    AddCreatureLine("EXP: " + presentedCreature.EXP, startX, yStart + gap * 6);
                    // POWER RATING shows totalEXP, the value passed to RequestRandomBattle. The
                    // EXP line shows the spendable EXP that evolve costs are compared with and
                    // subtracted from.
                    AddCreatureLine("POWER RATING: " + presentedCreature.totalEXP, startX, yStart + gap * 7);
                }
            }
        }

        /// <summary>
        /// Adds a text line of the current creature.
        /// </summary>
        public static void AddCreatureLine(string message, int startX, int y)
        {
            // Uses the same centring as the name: "HP: 120" has 7 characters, so it starts at 214
            // - 56 = 158.
            creaturePresentationObjects.Add(SpriteEngine.CreateGText(message, startX + 64 - message.Length * 8, y));
        }

        /// <summary>
        /// Erases the current creature
        /// </summary>
        public static void EraseCreature()
        {
            // The list is null until the first PresentCreature call.
            if (creaturePresentationObjects != null)
            {
                for (int i = 0; i < creaturePresentationObjects.Count; i++)
                {
                    SpriteEngine.EraseGObject(creaturePresentationObjects[i]);
                }
            }
        }

        /// <summary>
        /// Creates a vertical menu on the right side of the screen for buttons
        /// </summary>
        public static void CreateSideMenu(string[] contents)
        {
            // Buttons stack at x 450 from y 100, 45 pixels apart, with each label 10 pixels right
            // and 5 pixels lower. The third button (i = 2) sits at y 190 with its text at y 195.
            for(int i = 0; i < contents.Length; i++)
            {
                Sprite button = SpriteEngine.CreateMultiSprite(new string[]{ SPRITE_BUTTON_PASSIVE, SPRITE_BUTTON_ACTIVE }, 450, 100 + 45 * i);
                buttons.Add(button);
                menuElements.Add(button);

                GText buttonText = SpriteEngine.CreateGText(contents[i], 460, 100 + 45 * i + 5);
                buttonTexts.Add(buttonText);
                menuElements.Add(buttonText);

                // Only another creature's entries are greyed. That happens when evolving is off,
                // when the cost is more than the player's EXP, or when the player already has a
                // move of that type. Confirm checks the same three things, so a grey button does
                // nothing.
                if(Main.currentMenu == Main.Menus.Moves)
                {
                    // The i < Count test leaves the trailing (BACK) button untouched.
                    if (i < presentedCreature.moves.Count)
                    {
                        if (Main.creature.pass != presentedCreature.pass)
                        {
                            if (!mayEvolve)
                                button.color = Color.DarkGray;
                            if (presentedCreature.moves[i].expcost > Main.creature.EXP)
                                button.color = Color.DarkGray;
                            for (int e = 0; e < Main.creature.moves.Count; e++)
                                if (presentedCreature.moves[i].type == Main.creature.moves[e].type)
                                    button.color = Color.DarkGray;
                        }
                    }
                }
                // Uses the same three checks as moves, but with expCost and trait types.
                if (Main.currentMenu == Main.Menus.Traits)
                {
                    if (i < presentedCreature.traits.Count)
                    {
                        if (Main.creature.pass != presentedCreature.pass)
                        {
                            if (!mayEvolve)
                                button.color = Color.DarkGray;
                            if (presentedCreature.traits[i].expCost > Main.creature.EXP)
                                button.color = Color.DarkGray;
                            for (int e = 0; e < Main.creature.traits.Count; e++)
                                if (presentedCreature.traits[i].type == Main.creature.traits[e].type)
                                    button.color = Color.DarkGray;
                        }
                    }
                }
            }

            // Called once every button exists, so the highlight and, on Moves and Traits, the
            // scrolled positions cover the whole list.
            UpdateSelected();
        }

        /// <summary>
        /// Erases it all.
        /// </summary>
        public static void CloseMenu()
        {
            // Erases the screen's objects and the creature panel, but not the backgrounds or the
            // notification overlay. OpenMenu and the notification handlers erase those.
            EraseCreature();
            for (int i = 0; i < menuElements.Count; i++)
                SpriteEngine.EraseGObject(menuElements[i]);
        }

        /// <summary>
        /// Updates the displayed images to reflect the chosen button.
        /// </summary>
        public static void UpdateSelected()
        {
            for(int i = 0; i < buttons.Count; i++)
            {
                if (i == selectedButton)
                    buttons[i].currentImage = 1;
                else
                    buttons[i].currentImage = 0;
            }

            // Because (BACK) is last, any index below buttons.Count - 1 maps directly onto
            // presentedCreature.moves. With 3 moves there are 4 buttons, and selectedButton 3
            // shows the back text.
            if(Main.currentMenu == Main.Menus.Moves)
            {
                if(selectedButton < buttons.Count - 1)
                {
                    if(moveName != null)
                    {
                        moveName.text = presentedCreature.moves[selectedButton].name;
                    }
                    if(moveExpl != null)
                    {
                        moveExpl.text = "Element: " + Convert.ToString(presentedCreature.moves[selectedButton].element) + "\n"
                                        + presentedCreature.moves[selectedButton].description;

                        // The evolve cost is added only for a creature whose pass differs from the
                        // player's.
                        if (Main.creature.pass != presentedCreature.pass)
                            moveExpl.text += "\n\nEvolve cost: " + presentedCreature.moves[selectedButton].expcost;
                    }
                }
                else
                {
                    if(moveName != null)
                    {
                        moveName.text = "(BACK)";
                    }
                    if(moveExpl != null)
                    {
                        moveExpl.text = "Returns to the previous menu.";
                    }
                }
            } 
            if (Main.currentMenu == Main.Menus.Traits)
            {
                // Same split as for moves, using the trait list and expCost.
                if (selectedButton < buttons.Count - 1)
                {
                    if (moveName != null)
                    {
                        moveName.text = presentedCreature.traits[selectedButton].name;
                    }
                    if (moveExpl != null)
                    {
                        moveExpl.text = presentedCreature.traits[selectedButton].description;

                        if (Main.creature.pass != presentedCreature.pass)
                            moveExpl.text += "\n\nEvolve cost: " + presentedCreature.traits[selectedButton].expCost;
                    }
                }
                else
                {
                    if (moveName != null)
                    {
                        moveName.text = "(BACK)";
                    }
                    if (moveExpl != null)
                    {
                        moveExpl.text = "Returns to the previous menu.";
                    }
                }
            }  
          
            // On these two screens the list scrolls so the selected button always sits at y 145,
            // with the others 45 pixels per step above or below. With selectedButton 2, button 0
            // is at y 55, button 1 at 100 and button 3 at 190. This overrides the layout from
            // CreateSideMenu.
            if(Main.currentMenu == Main.Menus.Traits || Main.currentMenu == Main.Menus.Moves)
            {
                for (int i = 0; i < buttons.Count; i++)
                {
                    int y = 145;
                    if (i < selectedButton)
                        y = 145 - 45 * (selectedButton - i);
                    else if (i > selectedButton)
                        y = 145 + 45 * (i - selectedButton);

                    buttons[i].SetY(y);
                    buttonTexts[i].SetY(y);
                }
            }
        }

        /// <summary>
        /// Go up or down the list of buttons.
        /// </summary>
        public static void MoveSelection(int direction)
        {
            Audio.PlaySound("cursor");
            // Wraps at both ends: moving up from 0 selects the last button, and moving down from
            // the last selects 0.
            selectedButton += direction;
            if (selectedButton < 0)
                selectedButton = buttons.Count - 1;
            if (selectedButton >= buttons.Count)
                selectedButton = 0;
            UpdateSelected();
        }

        /// <summary>
        /// Do something based on currently selected button
        /// </summary>
        public static void Confirm()
        {
            // Most branches erase the current screen with CloseMenu before opening the next one. A
            // screen reached this way always starts at button 0, because OpenMenu resets the
            // selection.
            Audio.PlaySound("confirm");
            switch(Main.currentMenu)
            {
                case Main.Menus.Main:
                    switch(selectedButton)
                    {
                        case 0:
                            // Local and random battles set friendly to false. ONLINE BATTLE sets
                            // it to true, and the custom and auto battles set it after their code
                            // request succeeds.
                            Combat.friendly = false;
                            CloseMenu();
                            OpenMenu(Main.Menus.ListOfEnemies);
                            break;
                        case 1:
                            Combat.friendly = false;
                            CloseMenu();
                            // In this branch no menu is opened after CloseMenu.
                            Main.RequestRandomBattle(Main.creature.totalEXP);
                            break;
                        case 2:
                            CloseMenu();
                            OpenMenu(Main.Menus.CustomBattle);
                            break;
                        case 3:
                            CloseMenu();
                            OpenMenu(Main.Menus.AutoBattle);
                            break;
                        case 4:
                            Combat.friendly = true;
                            CloseMenu();
                            OpenMenu(Main.Menus.OnlineBattle);
                            break;
                        case 5:
                            CloseMenu();
                            OpenMenu(Main.Menus.EvolveKey);
                            break;
                        case 6:
                            CloseMenu();
                            OpenMenu(Main.Menus.Moves);
                            break;
                        case 7:
                            CloseMenu();
                            OpenMenu(Main.Menus.Traits);
                            break;
                        case 8:
                            Main.QuitGame();
                            break;
                    }
                    break;
                case Main.Menus.ListOfEnemies:
                    // The last button is (BACK).
                    if(selectedButton == buttons.Count - 1)
                    {
                        CloseMenu();
                        OpenMenu(Main.Menus.Main);
                    }
                    else
                    {
                        Creature.EnemyType botType = Creature.EnemyType.TrainingDummy;
                        // Matched on the label text set by OpenMenu's ListOfEnemies list. A label
                        // with no match keeps the TrainingDummy default.
                        switch(buttonTexts[selectedButton].text)
                        {
                            case "DUMMY":
                                botType = Creature.EnemyType.TrainingDummy;
                                break;
                            case "DISABLER":
                                botType = Creature.EnemyType.Disabler;
                                break;
                            case "FIGHTER":
                                botType = Creature.EnemyType.Fighter;
                                break;
                            case "ELEMENTAL":
                                botType = Creature.EnemyType.Elemental;
                                break;
                            case "DUMMY EX":
                                botType = Creature.EnemyType.DummyEx;
                                break;
                            case "DISABLER EX":
                                botType = Creature.EnemyType.DisablerEx;
                                break;
                            case "FIGHTER EX":
                                botType = Creature.EnemyType.FighterEx;
                                break;
                            case "ELEMENTAL EX":
                                botType = Creature.EnemyType.ElementalEx;
                                break;
                        }
                        SpriteEngine.Nuke();
                        Combat.StartCombat(new Creature(botType));
                    }
                    break;
                case Main.Menus.Profile:
                    switch(selectedButton)
                    {
                        case 0:
                            CloseMenu();
                            OpenMenu(Main.Menus.Moves);
                            break;
                        case 1:
                            CloseMenu();
                            OpenMenu(Main.Menus.Traits);
                            break;
                        case 2:
                            Cancel();
                            break;
                    }
                    break;
                case Main.Menus.Moves:
                    if (selectedButton == buttons.Count - 1)
                        Cancel();
                    else
                    {
                        // For the player's own creature, confirming an entry offers to forget it.
                        // For another creature it offers to learn it, but only when mayEvolve is
                        // set, the player has no move of that type and the cost is within EXP;
                        // otherwise only the sound plays.
                        if (Main.creature.pass != presentedCreature.pass)
                        {
                            if (mayEvolve)
                            {
                                bool hasMove = false;
                                for (int i = 0; i < Main.creature.moves.Count; i++)
                                {
                                    if (Main.creature.moves[i].type == presentedCreature.moves[selectedButton].type)
                                        hasMove = true;
                                }
                                if (!hasMove)
                                {
                                    if (presentedCreature.moves[selectedButton].expcost <= Main.creature.EXP)
                                    {
                                        // The yes/no box stores ConfirmLearnMove. The learning
                                        // itself happens in ConfirmNotification, which reads the
                                        // move through selectedButton again.
                                        ShowNotification("It will cost " + presentedCreature.moves[selectedButton].expcost + " EXP to learn this move.\n\nPress Y or Z to learn this move.\nPress N or X to cancel.",
                                            NotificationReason.ConfirmLearnMove, true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // ConfirmNotification removes index selectedButton from
                            // Main.creature's moves, not from presentedCreature's.
                            ShowNotification("Do you wish to forget the move " + presentedCreature.moves[selectedButton].name + "?\n\nPress Y or Z to forget this move.\nPress N or X to cancel.",
                                            NotificationReason.ConfirmForget, true);
                        }
                    }
                    break;
                case Main.Menus.Traits:
                    if (selectedButton == buttons.Count - 1)
                        Cancel();
                    else
                    {
                        // Follows the same rules as the Moves case, but for traits.
                        if (Main.creature.pass != presentedCreature.pass)
                        {
                            if (mayEvolve)
                            {
                                bool hasTrait = false;
                                for (int i = 0; i < Main.creature.traits.Count; i++)
                                {
                                    if (Main.creature.traits[i].type == presentedCreature.traits[selectedButton].type)
                                        hasTrait = true;
                                }
                                if (!hasTrait)
                                {
                                    if (presentedCreature.traits[selectedButton].expCost <= Main.creature.EXP)
                                    {
                                        ShowNotification("It will cost " + presentedCreature.traits[selectedButton].expCost + " EXP to gain this trait.\n\nPress Y or Z to gain this trait.\nPress N or X to cancel.",
                                            NotificationReason.ConfirmLearnTrait, true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            ShowNotification("Do you wish to erase the trait " + presentedCreature.traits[selectedButton].name + "?\n\nPress Y or Z to erase this trait.\nPress N or X to cancel.",
                                            NotificationReason.ConfirmErase, true);
                        }
                    }
                    break;
                case Main.Menus.NameCreature:
                    // Empty text is ignored and the name screen stays open. A non-empty name is
                    // saved and sent before the main menu opens.
                    if(Input.enteredText != "")
                    {
                        Main.creature.name = Input.enteredText;
                        Main.SendCreature();
                        
                        CloseMenu();
                        OpenMenu(Main.Menus.Main);
                    }
                    break;
                case Main.Menus.EvolveKey:
                    creatureRequestStatus = -1;
                    // Only a "mayevolve" answer to this request allows evolving.
                    mayEvolve = false;
                    Main.AskCreature(Input.enteredText);
                    CloseMenu();
                    // This blocks the calling thread in 50 ms steps until the client's reply changes
                    // creatureRequestStatus, or for 10 seconds at most. The value 1 means the code
                    // was found and 0 that it was not; -1 means that no answer came.
                    for (int waited = 0; creatureRequestStatus == -1 && waited < 200; waited++)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    // A status of 1 opens Profile. Any other status returns to Main with a
                    // message, and -1 shows Main.NO_CONNECTION.
                    if (creatureRequestStatus == 1)
                        OpenMenu(Main.Menus.Profile);
                    else
                    {
                        OpenMenu(Main.Menus.Main);
                        // ShowNotification is called after OpenMenu, so the input mode it saves is
                        // the vertical menu mode OpenMenu just set.
                        ShowNotification(creatureRequestStatus == 0 ? "No creature with that code exists within the\nDIGIEVO system." : Main.NO_CONNECTION);
                    }
                    break;
                case Main.Menus.CustomBattle:
                    creatureRequestStatus = -1;
                    Main.AskCreature(Input.enteredText);
                    CloseMenu();
                    // This is the same bounded wait as in EvolveKey. On success, the battle uses
                    // presentedCreature with friendly set.
                    for (int waited = 0; creatureRequestStatus == -1 && waited < 200; waited++)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    if (creatureRequestStatus == 1)
                    {
                        Combat.friendly = true;
                        Combat.StartCombat(presentedCreature);
                    }
                    else
                    {
                        OpenMenu(Main.Menus.Main);
                        ShowNotification(creatureRequestStatus == 0 ? "No creature with that code exists within the\nDIGIEVO system." : Main.NO_CONNECTION);
                    }
                    break;
                case Main.Menus.AutoBattle:
                    creatureRequestStatus = -1;
                    Main.AskCreature(Input.enteredText);
                    CloseMenu();
                    for (int waited = 0; creatureRequestStatus == -1 && waited < 200; waited++)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    if (creatureRequestStatus == 1)
                    {
                        Combat.friendly = true;
                        // An auto battle is a friendly custom battle that also sets Combat.auto.
                        Combat.auto = true;
                        Combat.StartCombat(presentedCreature);
                    }
                    else
                    {
                        OpenMenu(Main.Menus.Main);
                        ShowNotification(creatureRequestStatus == 0 ? "No creature with that code exists within the\nDIGIEVO system." : Main.NO_CONNECTION);
                    }
                    break;
                case Main.Menus.OnlineBattle:
                    // CloseMenu runs before the switch, so every button leaves this screen.
                    // Combat.online becomes 1 for hosting, 2 for joining and 0 for none.
                    CloseMenu();
                    switch(selectedButton)
                    {
                        case 0:
                            Combat.online = 1;
                            OpenMenu(Main.Menus.Hosting);
                            break;
                        case 1:
                            Combat.online = 2;
                            OpenMenu(Main.Menus.Joining);
                            break;
                        case 2:
                            Combat.online = 0;
                            OpenMenu(Main.Menus.Main);
                            break;
                    }
                    break;
                case Main.Menus.Joining:
                    // passive sets the input mode to Ignore rather than Notification. JoinGame is
                    // called only after the box is shown.
                    ShowNotification("Now joining...", NotificationReason.Joining, false, true);
                    Main.client.JoinGame(Input.enteredText);
                    break;
            }

        }

        /// <summary>
        /// Backs out one level in the menu
        /// </summary>
        public static void Cancel()
        {
            Audio.PlaySound("confirm");
            switch(Main.currentMenu)
            {
                case Main.Menus.Main:
                    // The first cancel on the main menu jumps the selection to EXIT at index 8; a
                    // second cancel while on EXIT quits.
                    if(selectedButton == 8)
                        Main.QuitGame();
                    else
                    {
                        selectedButton = 8;
                        UpdateSelected();
                    }
                    break;
                case Main.Menus.EvolveKey:
                    CloseMenu();
                    OpenMenu(Main.Menus.Main);
                    break;
                case Main.Menus.NameCreature:
                    Main.QuitGame();
                    break;
                case Main.Menus.Moves:
                case Main.Menus.Traits:
                    CloseMenu();
                    // Going back leads to Main for the player's own creature and to Profile for
                    // another creature.
                    if(presentedCreature.pass == Main.creature.pass)
                    {
                        OpenMenu(Main.Menus.Main);
                    }
                    else
                    {
                        OpenMenu(Main.Menus.Profile);
                    }
                    break;
                case Main.Menus.Profile:
                case Main.Menus.CustomBattle:
                case Main.Menus.AutoBattle:
                case Main.Menus.OnlineBattle:
                    CloseMenu();
                    OpenMenu(Main.Menus.Main);
                    break;
                case Main.Menus.Hosting:
                    // Hosting is ended before leaving. Update sends keep-alives only while
                    // currentMenu is Hosting.
                    Main.client.QuitHosting();
                    CloseMenu();
                    OpenMenu(Main.Menus.OnlineBattle);
                    break;
                case Main.Menus.Joining:
                    CloseMenu();
                    OpenMenu(Main.Menus.OnlineBattle);
                    break;
            }
        }

        /// <summary>
        /// Shows a notification in the middle of the screen.
        /// </summary>
        public static void ShowNotification(string message, Menu.NotificationReason reason = NotificationReason.None, bool yesno = false, bool passive = false)
        {
            // The current mode is saved before it is overridden. If both yesno and passive are
            // true, passive wins because it is checked last.
            previousInput = Input.inputMode;
            notificationReason = reason;
            Input.inputMode = Input.InputMode.Notification;
            if (yesno)
                Input.inputMode = Input.InputMode.YesNo;
            if (passive)
                Input.inputMode = Input.InputMode.Ignore;
            // The overlay is not added to menuElements, so CloseMenu leaves it in place and only
            // the notification handlers erase it.
            notificationSprite = SpriteEngine.CreateSprite("notification", 0, 0);
            notificationSprite.depth = -500f;
            notificationGText = SpriteEngine.CreateGText(message, 100, 215);
            notificationGText.depth = -550f;
        }

        /// <summary>
        /// Do something for a confirmed notification.
        /// </summary>
        public static void ConfirmNotification()
        {
            // The overlay is erased and the input mode restored before the action runs. A
            // ShowNotification inside the action therefore saves the restored mode, not the
            // notification mode.
            SpriteEngine.EraseGObject(notificationSprite);
            SpriteEngine.EraseGObject(notificationGText);
            Input.inputMode = previousInput;

            switch (notificationReason)
            {
                case NotificationReason.ConfirmForget:
                    // After removal, OpenMenu() rebuilds the current screen, which resets
                    // selectedButton to 0 and lists the remaining moves.
                    Main.creature.moves.RemoveAt(selectedButton);
                    Main.SendCreature();

                    CloseMenu();
                    OpenMenu();
                    break;
                case NotificationReason.ConfirmErase:
                    Main.creature.traits.RemoveAt(selectedButton);
                    // ApplyTraits runs after the removal and before the creature is sent.
                    Main.creature.ApplyTraits();
                    Main.SendCreature();

                    CloseMenu();
                    OpenMenu();
                    break;
                case NotificationReason.ConfirmLearnMove:
                    // LearnMove's result gates everything else. EXP is deducted, the evolution
                    // notice is sent and the creature is saved only when it returns true; a cost
                    // of 50 from 120 EXP leaves 70.
                    if (Main.creature.LearnMove(presentedCreature.moves[selectedButton]))
                    {
                        Main.creature.EXP -= presentedCreature.moves[selectedButton].expcost;
                        Main.EvolutionNotice(presentedCreature.code);
                        Main.SendCreature();
                        ShowNotification(Main.creature.name + " has learned " + presentedCreature.moves[selectedButton].name + "!", NotificationReason.ConfirmLearnMoveFinal);
                    }
                    break;
                case NotificationReason.ConfirmLearnTrait:
                    // An expCost of 30 from 100 EXP leaves 70. The follow-up
                    // ConfirmLearnTraitFinal box rebuilds the menu once it is confirmed.
                    Main.creature.LearnTrait(presentedCreature.traits[selectedButton]);
                    Main.creature.EXP -= presentedCreature.traits[selectedButton].expCost;
                    Main.EvolutionNotice(presentedCreature.code);
                    Main.SendCreature();
                    ShowNotification(Main.creature.name + " has gained " + presentedCreature.traits[selectedButton].name + "!", NotificationReason.ConfirmLearnTraitFinal);
                    break;
                case NotificationReason.FatalError:
                    Main.QuitGame();
                    break;
                // Rebuilding the menu here updates the greyed buttons, costs and lists to the new
                // EXP and skills.
                case NotificationReason.ConfirmLearnMoveFinal:
                case NotificationReason.ConfirmLearnTraitFinal:
                    CloseMenu();
                    OpenMenu();
                    break;
            }
        }

        /// <summary>
        /// Cancel the notification, and do something based on why it appeared. Usually that means just resume.
        /// </summary>
        public static void CancelNotification()
        {
            // Cancelling a learn prompt rebuilds the menu before the overlay is erased. Any other
            // reason only closes the overlay.
            switch (notificationReason)
            {
                case NotificationReason.ConfirmLearnMove:
                case NotificationReason.ConfirmLearnTrait:
                    CloseMenu();
                    OpenMenu();
                    break;
            }

            SpriteEngine.EraseGObject(notificationSprite);
            SpriteEngine.EraseGObject(notificationGText);
            // This restores the mode saved by ShowNotification, replacing the vertical menu mode
            // that a rebuild just set.
            Input.inputMode = previousInput;
        }

        /// <summary>
        /// Every call scrolls the backgrounds whatever the menu, then does work specific to the
        /// current menu.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            //The backgrounds are moved around manually, carrying over the fractional part of each step.
            if (background1 != null && background2 != null)
            {
                // At 1/60 second per frame, amount is 0.5 plus the remainder. The first frame
                // floors to 0 and keeps 0.5; the next reaches 1.0, moves 1 pixel and keeps 0. That
                // gives 30 whole pixels per second.
                float amount = (float)gameTime.ElapsedGameTime.TotalSeconds * BACKGROUND_MOVE_SPEED + remainder1;
                float floored = (float)Math.Floor(amount);
                remainder1 = amount - floored;

                float amount2 = (float)gameTime.ElapsedGameTime.TotalSeconds * BACKGROUND_MOVE_SPEED + remainder2;
                float floored2 = (float)Math.Floor(amount2);
                remainder2 = amount2 - floored2;

                background1.SetX(background1.position.X - floored);
                background2.SetX(background2.position.X - floored2);

                // The shift is 1600, two copies times their 800-pixel spacing, so a copy that
                // scrolls off the left re-enters behind the other one.
                if (background1.position.X <= -800)
                    background1.SetX(background1.position.X + 1600);
                if (background2.position.X <= -800)
                    background2.SetX(background2.position.X + 1600);
            }

            switch(Main.currentMenu)
            {
                case Main.Menus.EvolveKey:
                case Main.Menus.NameCreature:
                case Main.Menus.CustomBattle:
                case Main.Menus.AutoBattle:
                case Main.Menus.Joining:
                    // Null until one of the entry screens has been opened.
                    if(spriteText != null)
                    {
                        spriteText.text = Input.enteredText + "_";
                        // Keeps the text and cursor centred on x 400 at 8 pixels per character.
                        // "AB" gives "AB_" at x 400 - 24 = 376.
                        spriteText.SetX(400 - (Input.enteredText.Length + 1) * 8);
                    }
                    break;
                case Main.Menus.Hosting:
                    // The timer adds up elapsed milliseconds and is reset to 0 after each send.
                    // Any time past 1000 ms is dropped, so sends come just over a second apart.
                    keepAliveTimer += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if(keepAliveTimer > 1000)
                    {
                        Main.client.KeepAlive();
                        keepAliveTimer = 0;
                    }
                    break;
            }
        }
    }
}
