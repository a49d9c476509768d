/*
 * Turns raw keyboard polling into per-frame key presses and routes them to combat and menu actions
 * according to a shared input mode. Update moves the last snapshot into oldState and takes a new
 * one, and a key counts as pressed only on the frame it goes from up to down, so holding a key
 * fires once. The value of inputMode decides which handlers run. Logical Buttons each map to
 * several keys, while text mode reads letters, digits and editing keys directly into enteredText.
 * Initialize should run before the first Update, and KeyPressed only compares the pair of
 * snapshots taken by the latest Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using VBXSE;

namespace DIGIEVO
{
    public static class Input
    {
        /// <summary>
        /// Snapshot from the previous Update; KeyPressed compares it with newState to find new
        /// presses.
        /// </summary>
        public static KeyboardState oldState;
        public static KeyboardState newState;

        /// <summary>
        /// Picks which case of the switch in Update runs; it starts in Combat, and StartTextEntry
        /// sets it to Text.
        /// </summary>
        public static InputMode inputMode = InputMode.Combat;

        /// <summary>
        /// Letters are always appended in uppercase, because shift is never read.
        /// </summary>
        public static string enteredText = "";

        /// <summary>
        /// Taking a snapshot here means keys already held at startup are not seen as presses,
        /// because the first Update copies it into oldState; without it oldState would show no keys
        /// down.
        /// </summary>
        public static void Initialize()
        {
            newState = Keyboard.GetState();
        }

        public static void Update()
        {
            // Moving newState into oldState before polling is what lets KeyPressed see a change
            // across exactly one frame.
            oldState = newState;
            newState = Keyboard.GetState();

            // Each case runs all its checks even if a handler changes inputMode partway, so a
            // later check in the same case can still fire this frame. Ignore has no case, so in
            // that mode only the fullscreen toggle below responds.
            switch (inputMode)
            {
                case InputMode.Combat:
                    // Each direction is tested on its own, so pressing Left and Right in the same
                    // frame calls MoveSelection for both.
                    if (KeyPressed(Buttons.Left))
                        Combat.MoveSelection(-1, 0);
                    if (KeyPressed(Buttons.Right))
                        Combat.MoveSelection(1, 0);
                    if (KeyPressed(Buttons.Up))
                        Combat.MoveSelection(0, -1);
                    if (KeyPressed(Buttons.Down))
                        Combat.MoveSelection(0, 1);
                    if (KeyPressed(Buttons.Confirm))
                        Combat.ConfirmAttack();
                    break;
                // Only Confirm is read here; directions and Cancel are ignored while combat waits.
                case InputMode.CombatWait:
                    if (KeyPressed(Buttons.Confirm))
                        Combat.Confirm();
                    break;
                case InputMode.VerticalMenu:
                    if (KeyPressed(Buttons.Up))
                        Menu.MoveSelection(-1);
                    if (KeyPressed(Buttons.Down))
                        Menu.MoveSelection(1);
                    if (KeyPressed(Buttons.Confirm))
                        Menu.Confirm();
                    if (KeyPressed(Buttons.Cancel))
                        Menu.Cancel();
                    break;
                // Keys are tested in a fixed order, not the order they were pressed: pressing B
                // and A in the same frame appends "AB". Raw keys are used instead of Buttons, so
                // Z, Space and X type characters rather than confirming or cancelling, and
                // Backspace deletes instead of cancelling.
                case InputMode.Text:
                    if (KeyPressed(Keys.A))
                        enteredText = enteredText + "A";
                    if (KeyPressed(Keys.B))
                        enteredText = enteredText + "B";
                    if (KeyPressed(Keys.C))
                        enteredText = enteredText + "C";
                    if (KeyPressed(Keys.D))
                        enteredText = enteredText + "D";
                    if (KeyPressed(Keys.E))
                        enteredText = enteredText + "E";
                    if (KeyPressed(Keys.F))
                        enteredText = enteredText + "F";
                    if (KeyPressed(Keys.G))
                        enteredText = enteredText + "G";
                    if (KeyPressed(Keys.H))
                        enteredText = enteredText + "H";
                    if (KeyPressed(Keys.I))
                        enteredText = enteredText + "I";
                    if (KeyPressed(Keys.J))
                        enteredText = enteredText + "J";
                    if (KeyPressed(Keys.K))
                        enteredText = enteredText + "K";
                    if (KeyPressed(Keys.L))
                        enteredText = enteredText + "L";
                    if (KeyPressed(Keys.M))
                        enteredText = enteredText + "M";
                    if (KeyPressed(Keys.N))
                        enteredText = enteredText + "N";
                    if (KeyPressed(Keys.O))
                        enteredText = enteredText + "O";
                    if (KeyPressed(Keys.P))
                        enteredText = enteredText + "P";
                    if (KeyPressed(Keys.Q))
                        enteredText = enteredText + "Q";
                    if (KeyPressed(Keys.R))
                        enteredText = enteredText + "R";
                    if (KeyPressed(Keys.S))
                        enteredText = enteredText + "S";
                    if (KeyPressed(Keys.T))
                        enteredText = enteredText + "T";
                    if (KeyPressed(Keys.U))
                        enteredText = enteredText + "U";
                    if (KeyPressed(Keys.V))
                        enteredText = enteredText + "V";
                    if (KeyPressed(Keys.W))
                        enteredText = enteredText + "W";
                    if (KeyPressed(Keys.X))
                        enteredText = enteredText + "X";
                    if (KeyPressed(Keys.Y))
                        enteredText = enteredText + "Y";
                    if (KeyPressed(Keys.Z))
                        enteredText = enteredText + "Z";
                    // Top-row and numpad digits give the same character; the || stops at the first
                    // new press, so a digit is added once.
                    if (KeyPressed(Keys.NumPad0) || KeyPressed(Keys.D0))
                        enteredText = enteredText + "0";
                    if (KeyPressed(Keys.NumPad1) || KeyPressed(Keys.D1))
                        enteredText = enteredText + "1";
                    if (KeyPressed(Keys.NumPad2) || KeyPressed(Keys.D2))
                        enteredText = enteredText + "2";
                    if (KeyPressed(Keys.NumPad3) || KeyPressed(Keys.D3))
                        enteredText = enteredText + "3";
                    if (KeyPressed(Keys.NumPad4) || KeyPressed(Keys.D4))
                        enteredText = enteredText + "4";
                    if (KeyPressed(Keys.NumPad5) || KeyPressed(Keys.D5))
                        enteredText = enteredText + "5";
                    if (KeyPressed(Keys.NumPad6) || KeyPressed(Keys.D6))
                        enteredText = enteredText + "6";
                    if (KeyPressed(Keys.NumPad7) || KeyPressed(Keys.D7))
                        enteredText = enteredText + "7";
                    if (KeyPressed(Keys.NumPad8) || KeyPressed(Keys.D8))
                        enteredText = enteredText + "8";
                    if (KeyPressed(Keys.NumPad9) || KeyPressed(Keys.D9))
                        enteredText = enteredText + "9";
                    if (KeyPressed(Keys.Space))
                        enteredText = enteredText + " ";
                    // Backspace on empty text does nothing; with "AB" it leaves "A".
                    if (KeyPressed(Keys.Back))
                        if (enteredText.Length > 0)
                            enteredText = enteredText.Substring(0, enteredText.Length - 1);
                    // Enter and Escape pass control to the menu, and KeyPressed plays no cursor
                    // sound for these two keys.
                    if (KeyPressed(Keys.Enter))
                        Menu.Confirm();
                    if (KeyPressed(Keys.Escape))
                        Menu.Cancel();
                    break;
                // Either a confirm key or a cancel key dismisses a plain notification through the
                // same ConfirmNotification call.
                case InputMode.Notification:
                    if (KeyPressed(Buttons.Confirm) || KeyPressed(Buttons.Cancel))
                        Menu.ConfirmNotification();
                    break;
                // A yes/no prompt answers only to the Careful sets: Enter and Space do nothing
                // here, and Escape, X, Backspace or N choose no.
                case InputMode.YesNo:
                    if (KeyPressed(Buttons.CarefulConfirm))
                        Menu.ConfirmNotification();
                    if (KeyPressed(Buttons.CarefulCancel))
                        Menu.CancelNotification();
                    break;
            }

            // Checked after the switch, so if a handler switched into Text this frame, F here no
            // longer toggles; F is left free for typing names. The mode is tested first, so a
            // typed F plays the cursor sound only once.
            if (inputMode != InputMode.Text && KeyPressed(Keys.F)) {
                SpriteEngine.ToggleFullscreen();
            }
        }
        
        /// <summary>
        /// Clears any earlier text before switching mode, so each entry starts empty.
        /// </summary>
        public static void StartTextEntry() {
            enteredText = "";
            inputMode = InputMode.Text;
        }

        /// <summary>
        /// True only on the frame a key goes from up to down; a held key returns false afterwards
        /// until it is released and pressed again. In Text mode each true result plays the cursor
        /// sound, so testing the same key twice in one frame plays it twice.
        /// </summary>
        public static bool KeyPressed(Keys key) {
            if (oldState.IsKeyDown(key) == false && newState.IsKeyDown(key) == true) {
                if (inputMode == InputMode.Text) {
                    if (key != Keys.Enter && key != Keys.Escape) Audio.PlaySound("cursor");
                }
                return true;
            } else return false;
        }
        
        /// <summary>
        /// Maps a logical button to its keys; the || stops at the first key found pressed, so at
        /// most one cursor sound plays per call. Any value without a case returns false.
        /// </summary>
        public static bool KeyPressed(Buttons purpose) {
            switch (purpose) {
                case Buttons.Up:
                    return (KeyPressed(Keys.Up) || KeyPressed(Keys.W));
                case Buttons.Down:
                    return (KeyPressed(Keys.Down) || KeyPressed(Keys.S));
                case Buttons.Left:
                    return (KeyPressed(Keys.Left) || KeyPressed(Keys.A));
                case Buttons.Right:
                    return (KeyPressed(Keys.Right) || KeyPressed(Keys.D));
                case Buttons.Confirm:
                    return (KeyPressed(Keys.Enter) || KeyPressed(Keys.Z) || KeyPressed(Keys.Space));
                case Buttons.CarefulConfirm:
                    // Unlike Confirm, this set leaves out Enter and Space and adds Y.
                    return (KeyPressed(Keys.Z) || KeyPressed(Keys.Y));
                case Buttons.Cancel:
                    return (KeyPressed(Keys.Escape) || KeyPressed(Keys.X) || KeyPressed(Keys.Back));
                case Buttons.CarefulCancel:
                    // The Cancel keys plus N.
                    return (KeyPressed(Keys.Escape) || KeyPressed(Keys.X) || KeyPressed(Keys.Back) || KeyPressed(Keys.N));
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Logical actions, each bound to one or more keys in KeyPressed(Buttons).
        /// </summary>
        public enum Buttons{
            Up, Down, Left, Right, Confirm, Cancel, CarefulConfirm, CarefulCancel
        }

        public enum InputMode{
            Combat, CombatWait, Ignore, VerticalMenu, Text, Notification, YesNo
        }
    }
}
