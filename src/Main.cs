/*
 * Holds global game state and the link to the remote service. StartGame connects a Client, loads
 * or registers the player's creature, and opens either the naming screen or the main menu. The
 * creature, the current menu and accessStatus are static fields shared with the rest of the game.
 * LoadCreature polls accessStatus until the client's replies move it. The other methods pass
 * requests straight to the client, except OBSend, which sends only during an online battle, and
 * two element comparisons.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using VBXSE;

namespace DIGIEVO
{
    public static class Main
    { 
        /// <summary>
        /// Connect creates this client. Every network wrapper below uses it, so StartGame must have
        /// connected first.
        /// </summary>
        public static Client client;
        public static Creature creature = null;
        public static Menus currentMenu = Menus.Main;

        public static float textSpeed = 50f;
        public static bool breakWait = false;
        /// <summary>
        /// After the wait in LoadCreature, -1 still means no reply, 1 an accepted creature and any
        /// other value a rejection.
        /// </summary>
        public static int accessStatus = -1;

        public const string NO_CONNECTION = "Could not connect to the DIGIEVO system.\n\nDIGIEVO requires an active internet connection.\nIf you are connected to the internet,\nthe DIGIEVO system may be down.";

        public enum Menus
        {
            Combat,
            Main,
            Profile,
            Moves,
            Traits,
            EvolveKey,
            NameCreature,
            ListOfEnemies,
            CustomBattle,
            AutoBattle,
            OnlineBattle,
            Chat,
            Hosting,
            Joining
        }

        public static void StartGame()
        {
            Input.Initialize();
            bool connected = false;
            // Any exception while creating the client counts as no connection. The fatal notice is
            // shown and no creature is loaded.
            try
            {
                Connect();
                connected = true;
            }
            catch
            {
                Menu.ShowNotification(NO_CONNECTION, Menu.NotificationReason.FatalError, false, false);
            }

            if (connected)
            {
                LoadCreature();
                // Only an accepted creature opens a menu. On a rejection or timeout, the notice
                // shown by LoadCreature stays up. A creature still named UNKNOWN goes to naming
                // first.
                if (accessStatus == 1)
                {
                    if (creature.name == "UNKNOWN") Menu.OpenMenu(Menus.NameCreature);
                    else Menu.OpenMenu(Menus.Main);
                }
            }
        }

        public static void LoadCreature()
        {
            // A saved access file means a returning player. Without one, a new creature is
            // registered.
            if (File.Exists("accessfile"))
            {
                StreamReader sr = new StreamReader("accessfile");
                // An empty file reads as no bytes, which the service refuses like any unknown pass.
                string line = sr.ReadLine() ?? "";
                // The line holds space-separated decimal byte values, so "12 200 7" becomes {12,
                // 200, 7}. Convert.ToByte throws on a token that is not a number or lies outside 0
                // to 255.
                string[] bytes = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                sr.Close();
                byte[] password = new byte[bytes.Length];
                for (int i = 0; i < bytes.Length; i++)
                {
                    password[i] = Convert.ToByte(bytes[i]);
                }
                // Resetting before the request keeps a status left over from an earlier reply from
                // ending the wait at once.
                accessStatus = -1;
                client.AskCreature(password);
                // Blocks this thread until the client's reply sets accessStatus away from -1, or
                // for 10 seconds at most, after which the service counts as unreachable.
                for (int waited = 0; accessStatus == -1 && waited < 200; waited++)
                {
                    Thread.Sleep(50);
                }
                // On success the creature object comes from the client's reply, so the password is
                // attached only after the wait; a status of 0 is a rejection.
                if(accessStatus == 1) creature.pass = password;
                else if (accessStatus == -1) Menu.ShowNotification(NO_CONNECTION, Menu.NotificationReason.FatalError, false, false);
                else Menu.ShowNotification("Your CREATURE was not recognized by the\nDIGIEVO system.\n\nYour ACCESS FILE may be corrupt. In order to request\na new CREATURE, please delete your ACCESS FILE.", Menu.NotificationReason.FatalError, false, false);
            }
            else
            {
                // A fresh creature is made locally, and then the service is asked for a code and a
                // pass. The same 10-second wait applies, and only a timeout shows a notice here.
                creature = new Creature();
                accessStatus = -1;
                RegisterPassAndCode();
                for (int waited = 0; accessStatus == -1 && waited < 200; waited++)
                {
                    Thread.Sleep(50);
                }
                if (accessStatus == -1) Menu.ShowNotification(NO_CONNECTION, Menu.NotificationReason.FatalError, false, false);
            }
        }

        public static void Connect()
        {
            // The host comes from the GAME_SERVER environment variable, with a built-in default,
            // on port 5848.
            client = new Client(Environment.GetEnvironmentVariable("GAME_SERVER") ?? "gameserver.example", 5848);
        }

        public static void RegisterPassAndCode()
        {
            client.AskCode();
            client.AskPass();
        }

        public static void SendCreature()
        {
            client.SendSerialization(creature.Serialize());
        }

        public static void AskCreature(string code)
        {
            client.AskCreature(code);
        }

        public static void EvolutionNotice(string code)
        {
            client.EvolutionNotice(code);
        }

        public static void RequestRandomBattle(int powerRating)
        {
            client.RequestRandomBattle(powerRating);
        }

        public static void OBSend(string signal, int value)
        {
            // Signals go out only when Combat.online is 1, so offline battles can call this with
            // no effect.
            if (Combat.online == 1)
            {
                client.OBSend(signal, value);
            }
        }
        /// <summary>
        /// Returns true only for fire against grass, water against fire and grass against water.
        /// Light, dark and every other pair return false.
        /// </summary>
        public static bool ElementalResistance(Element user, Element target)
        {
            switch (user)
            {
                case Element.FIRE: if (target == Element.GRASS) return true; break;
                case Element.WATER: if (target == Element.FIRE) return true; break;
                case Element.GRASS: if (target == Element.WATER) return true; break;
            }
            return false;
        }

        /// <summary>
        /// Adds light and dark beating each other to the fire, water and grass cycle. Every other
        /// pair, including an element against itself, returns false.
        /// </summary>
        public static bool ElementalAdvantage(Element user, Element target)
        {
            switch (user)
            {
                case Element.FIRE: if (target == Element.GRASS) return true; break;
                case Element.WATER: if (target == Element.FIRE) return true; break;
                case Element.GRASS: if (target == Element.WATER) return true; break;
                case Element.LIGHT: if (target == Element.DARK) return true; break;
                case Element.DARK: if (target == Element.LIGHT) return true; break;
            }
            return false;
        }

        public static void QuitGame()
        {
            // Ends the process at once with exit code 0, without returning through the game loop.
            Environment.Exit(0);
        }
    }
}
