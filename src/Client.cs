/*
 * Talks to the game server through the GNIClient base. Each send method wraps one request key in a
 * GNIData and sends it over the base's tcpClient, and keys that carry no value are sent with 0.
 * Replies come back through OnDataReceived, which switches on the key to update static state in
 * Main, Menu, Combat and PreDefinedCombatResults, then hands every message on to the base handler.
 * Online battle results arrive as many separate OB-prefixed keys, each holding one number, while
 * taketurn and hismove drive the rounds.
 */
using System;
using System.Net.Sockets;
using System.IO;
using GenericNetplayImplementation;

using VBXSE;
using Microsoft.Xna.Framework;

namespace DIGIEVO
{
    public class Client : GNIClient
    {
        /// <summary>
        /// The connection is opened inside the constructor, so new Client() with no arguments
        /// connects to the default server and port.
        /// </summary>
        public Client(string url = "game-server.example", int port = 5848)
        {
            //create stream writer and reader
            StartClient(url, port);

            AutoPoll();
        }

        public void SendSerialization(byte[] bytes)
        {
            // The key is built with an int value and then switched to a byte-array payload, which
            // carries the output of Creature.Serialize.
            GNIData send = new GNIData("serialize", 0);
            send.valueType = GNIDataType.ByteArray;
            send.valueBytes = bytes;

            SendSignal(tcpClient, send);
        }
        public void AskPass()
        {
            SendSignal(tcpClient, new GNIData("getpass", 0));
        }
        public void AskCode()
        {
            SendSignal(tcpClient, new GNIData("getcode", 0));
        }
        /// <summary>
        /// This overload looks a creature up by its byte pass under enterpass, while the string
        /// overload below uses the text code under entercode.
        /// </summary>
        public void AskCreature(byte[] pass)
        {
            GNIData send = new GNIData("enterpass", 0);
            send.valueType = GNIDataType.ByteArray;
            send.valueBytes = pass;

            SendSignal(tcpClient, send);
        }
        public void AskCreature(string code)
        {
            GNIData send = new GNIData("entercode", code);

            SendSignal(tcpClient, send);
        }
        public void EvolutionNotice(string otherCode)
        {
            SendSignal(tcpClient, new GNIData("evolvedfrom", otherCode));
        }
        public void RequestRandomBattle(int powerRating)
        {
            SendSignal(tcpClient, new GNIData("randombattle", powerRating));
        }
        public void StartHosting()
        {
            SendSignal(tcpClient, new GNIData("starthosting", 0));
        }
        public void QuitHosting()
        {
            SendSignal(tcpClient, new GNIData("stophosting", 0));
        }
        public void JoinGame(string code)
        {
            SendSignal(tcpClient, new GNIData("joingame", code));
        }
        public void KeepAlive()
        {
            SendSignal(tcpClient, new GNIData("keepalive", 0));
        }
        public void SendMyAttack(int type)
        {
            SendSignal(tcpClient, new GNIData("mymove", type));
        }
        public void EndOfTurn()
        {
            SendSignal(tcpClient, new GNIData("endofturn", 0));
        }

        /// <summary>
        /// The "OB" prefix is added here, so OBSend("hostmove", 3) sends key OBhostmove with value
        /// 3. That matches the OB cases below, which store values into PreDefinedCombatResults.
        /// </summary>
        public void OBSend(string signal, int value)
        {
            SendSignal(tcpClient, new GNIData("OB" + signal, value));
        }

        public override void OnDataReceived(GNIData data, uint source = 0)
        {
            switch (data.keyString)
            {
                // The pass is saved on the creature, then written to the file accessfile as
                // decimal byte values, each followed by a space: {12, 200, 7} becomes "12 200 7 ".
                // The pass is set before Serialize, so the uploaded creature includes it.
                case "freepass":
                    Main.creature.pass = data.valueBytes;
                    string sPass = "";
                    for (int i = 0; i < data.valueBytes.Length; i++)
                        sPass += Convert.ToString(data.valueBytes[i]) + " ";
                    StreamWriter sw = new StreamWriter("accessfile");
                    sw.WriteLine(sPass);
                    sw.Close();

                    //send creature up for storage
                    SendSerialization(Main.creature.Serialize());
                    Main.accessStatus = 1;
                    break;
                case "freecode":
                    Main.creature.code = data.valueString;
                    break;
                // The player's creature is replaced whole by the received one. The byte
                // constructor sets HP to maxHP.
                case "yourcreature":
                    Main.creature = new Creature(data.valueBytes);
                    Main.accessStatus = 1;
                    break;
                // A creature fetched by code goes to Menu.presentedCreature and does not touch the
                // player's own creature. creatureRequestStatus is 1 here and 0 for donotexist.
                case "thatcreature":
                    Menu.presentedCreature = new Creature(data.valueBytes);
                    Menu.creatureRequestStatus = 1;
                    break;
                case "donotexist":
                    Menu.creatureRequestStatus = 0;
                    break;
                case "donothave":
                    Main.accessStatus = 0;
                    break;
                case "mayevolve":
                    Menu.mayEvolve = true;
                    break;
                // A random opponent and a joined game's opponent start combat in the same way.
                case "randomenemy":
                    Combat.StartCombat(new Creature(data.valueBytes));
                    break;
                case "yourenemy":
                    Combat.StartCombat(new Creature(data.valueBytes));
                    break;
                // The current notification and menu are closed and the OnlineBattle menu is
                // reopened before the message is shown.
                case "nosuchgame":
                    Menu.ConfirmNotification();
                    Menu.CloseMenu();
                    Menu.OpenMenu(Main.Menus.OnlineBattle);
                    Menu.ShowNotification("No game is being hosted with that CODE.", Menu.NotificationReason.None, false, false);
                    break;
                // Each OB key stores one int for either the host or the joining player.
                case "OBhostmove":
                    PreDefinedCombatResults.hostMove = data.valueInt;
                    break;
                case "OBjoinmove":
                    PreDefinedCombatResults.joinMove = data.valueInt;
                    break;
                case "OBhoststored":
                    PreDefinedCombatResults.hostStored = data.valueInt;
                    break;
                case "OBjoinstored":
                    PreDefinedCombatResults.joinStored = data.valueInt;
                    break;
                case "OBhostpp":
                    PreDefinedCombatResults.hostPP = data.valueInt;
                    break;
                case "OBjoinpp":
                    PreDefinedCombatResults.joinPP = data.valueInt;
                    break;
                case "OBhostfail":
                    PreDefinedCombatResults.hostFailure = data.valueInt;
                    break;
                case "OBjoinfail":
                    PreDefinedCombatResults.joinFailure = data.valueInt;
                    break;
                case "OBhostmiss":
                    PreDefinedCombatResults.hostMissed = data.valueInt;
                    break;
                case "OBjoinmiss":
                    PreDefinedCombatResults.joinMissed = data.valueInt;
                    break;
                case "OBhostdamage":
                    PreDefinedCombatResults.hostDamage = data.valueInt;
                    break;
                case "OBjoindamage":
                    PreDefinedCombatResults.joinDamage = data.valueInt;
                    break;
                case "OBhostdisabled":
                    PreDefinedCombatResults.hostDisabled = data.valueInt;
                    break;
                case "OBjoindisabled":
                    PreDefinedCombatResults.joinDisabled = data.valueInt;
                    break;
                case "OBhostrecover":
                    PreDefinedCombatResults.hostRecover = data.valueInt;
                    break;
                case "OBjoinrecover":
                    PreDefinedCombatResults.joinRecover = data.valueInt;
                    break;
                case "OBplayerorder":
                    PreDefinedCombatResults.playerOrder = data.valueInt;
                    break;
                case "taketurn":
                    Combat.PlayRound();
                    break;
                // The enemy's move is stored either way, but a round is played only once
                // Combat.readyToFight is set.
                case "hismove":
                    Combat.preDefinedEnemyMove = data.valueInt;
                    if (Combat.readyToFight)
                        Combat.PlayRound();
                    break;
            }

            // Every message reaches the base handler after the switch, including keys that no case
            // matched.
            base.OnDataReceived(data, source);
        }
    }
}
