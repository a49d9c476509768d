using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using VBXSE;
using Microsoft.Xna.Framework;
using System.IO;

namespace DIGIEVO
{
    /// <summary>
    /// Contains all the information about
    /// the creature including stats and moves.
    /// </summary>
    public class Creature
    {
        #region Fields & Constuctors
        /// <summary>
        /// Serialize always writes this as the first byte, while a deserialized creature keeps
        /// whatever version byte it was read with.
        /// </summary>
        public const int VERSION = 2;
        public static bool hax = false;

        /// <summary>
        /// Version of the save file.
        /// </summary>
        public int version = 1;
        /// <summary>
        /// Name of the creature
        /// </summary>
        public string name = "UNKNOWN";
        /// <summary>
        /// Name of the owner of the creature.
        /// </summary>
        public string owner = "Anonymous";

        /// <summary>
        /// Health points
        /// </summary>
        public int HP = 25;
        public int maxHP = 25;

        /// <summary>
        /// Atteack points
        /// </summary>
        public int ATK = 10;
        /// <summary>
        /// Defense points
        /// </summary>
        public int DEF = 5;
        /// <summary>
        /// Special Attack
        /// </summary>
        public int SPC = 10;
        /// <summary>
        /// Agility
        /// </summary>
        public int AGI = 100;

        /// <summary>
        /// Experience against level
        /// </summary>
        public int EXP = 0;
        /// <summary>
        /// Divisor in GainExperience, and it grows with every award.
        /// </summary>
        public int totalEXP = 100;

        /// <summary>
        /// Element
        /// </summary>
        public Element element = Element.NORMAL;
        /// <summary>
        /// Traits
        /// </summary>
        public List<Trait> traits = new List<Trait>();

        /// <summary>
        /// Moves
        /// </summary>
        public List<Move> moves = new List<Move>();

        /// <summary>
        /// Is this an artifical/enemy creature?
        /// </summary>
        public bool artificial = false;

        /// <summary>
        /// this is just something to save the
        /// server data for the phone since it
        /// needs it to evolve creatures.
        /// </summary>
        public byte[] pass = new byte[0];

        /// <summary>
        /// this is just another bit of metadata
        /// that we need on the phone to show the
        /// user their 
        /// </summary>
        public string code = "";

        /// <summary>
        /// Enemy Types
        /// </summary>
        public enum EnemyType
        {
            TrainingDummy,
            Disabler,
            Fighter,
            Elemental,
            DummyEx,
            DisablerEx,
            FighterEx,
            ElementalEx
        }

        /// <summary>
        /// Generates a new creature!
        /// </summary>
        public Creature()
        {
            Random rand = new Random();


            //the base move which everyone has.
            moves.Add(Move.allMoves[1]);

            // This path gives six fixed moves and only two traits, none from the third group.
            if (hax)
            {
                //don't even bother with 36 random...
                moves.Add(Move.allMoves[8]);
                moves.Add(Move.allMoves[9]);
                moves.Add(Move.allMoves[11]);
                moves.Add(Move.allMoves[12]);
                moves.Add(Move.allMoves[20]);
                moves.Add(Move.allMoves[21]);

                //add two normal traits, one from each group
                traits.Add(Trait.allTraits[rand.Next(0, 6)]);
                traits.Add(Trait.allTraits[rand.Next(6, 12)]);
            }
            else
            {
                //add a random amount of moves, with rarity taken into account
                bool gotOne = false;
                // The loop stops at the first accepted draw, so this path adds exactly one move
                // besides allMoves[1]. It never ends unless some move at index 2 or above can be
                // learned and has rarity below 1.
                while (!gotOne)
                {
                    // Next's upper bound is exclusive, so indices 2 to Count-1 are drawn and 0 and
                    // 1 never are.
                    Move currentMove = Move.allMoves[rand.Next(2, Move.allMoves.Count)];
                    gotOne = true;

                    if (!currentMove.canLearn)
                        gotOne = false;

                    // A move is turned down with probability equal to its rarity; rarity 0.9
                    // passes one draw in ten.
                    if (rand.NextDouble() < currentMove.rarity)
                        gotOne = false;

                    if (gotOne)
                    {
                        moves.Add(currentMove);
                    }
                }

                //add one trait from each group.
                traits.Add(Trait.allTraits[rand.Next(0, 6)]);
                traits.Add(Trait.allTraits[rand.Next(6, 12)]);
                // The third group runs from index 12 to the end of the list, so it grows with
                // allTraits.
                traits.Add(Trait.allTraits[rand.Next(12, Trait.allTraits.Count)]);
            }

            //ensure traits are applies to the creature's stats correctly.
            ApplyTraits();
        }

        /// <summary>
        /// Can contruct a creature as a training dummy
        /// or from a pre-defiend enemy type
        /// </summary>
        /// <param name="type"></param>
        public Creature(EnemyType type)
        {
            float multi = 1;

            // Set before the switch, so every enemy type is artificial, including any case that
            // does not set it again.
            artificial = true;

            switch (type)
            {
                case EnemyType.TrainingDummy:
                    name = "DUMMY";
                    moves.Add(Move.allMoves[0]);
                    totalEXP = 200;
                    artificial = true;
                    break;
                case EnemyType.Disabler:
                    name = "DISABLER";
                    element = Element.DARK;
                    Move m = Move.allMoves[9];
                    m.maxPP = 3; //THREE THREE TI TI TI
                    moves.Add(m);
                    artificial = true;
                    totalEXP = 400;
                    multi = 1.1f;
                    break;
                case EnemyType.Fighter:
                    name = "FIGHTER";
                    moves.Add(Move.allMoves[7]);
                    moves.Add(Move.allMoves[21]);
                    moves.Add(Move.allMoves[1]);
                    artificial = true;
                    totalEXP = 600;
                    multi = 1.2f;
                    break;
                case EnemyType.Elemental:
                    name = "ELEMENTAL";
                    element = Element.LIGHT;
                    totalEXP = 800;
                    artificial = true;
                    moves.Add(Move.allMoves[2]);
                    moves.Add(Move.allMoves[3]);
                    moves.Add(Move.allMoves[4]);
                    moves.Add(Move.allMoves[5]);
                    moves.Add(Move.allMoves[6]);
                    multi = 1.3f;
                    break;
                case EnemyType.DummyEx:
                    name = "DUMMY EX";
                    element = Element.GRASS;
                    moves.Add(Move.allMoves[7]);
                    moves.Add(Move.allMoves[21]);
                    moves.Add(Move.allMoves[1]);
                    moves.Add(Move.allMoves[2]);
                    moves.Add(Move.allMoves[18]);
                    totalEXP = 1000;
                    artificial = true;
                    multi = 1.4f;
                    break;
                case EnemyType.DisablerEx:
                    name = "DISABLER EX";
                    element = Element.WATER;
                    moves.Add(Move.allMoves[9]);
                    moves.Add(Move.allMoves[11]);
                    moves.Add(Move.allMoves[17]);
                    moves.Add(Move.allMoves[13]);
                    totalEXP = 1200;
                    multi = 1.5f;
                    break;
                case EnemyType.FighterEx:
                    element = Element.FIRE;
                    name = "FIGHTER EX";
                    moves.Add(Move.allMoves[7]);
                    moves.Add(Move.allMoves[8]);
                    moves.Add(Move.allMoves[9]);
                    moves.Add(Move.allMoves[11]);
                    moves.Add(Move.allMoves[16]);
                    moves.Add(Move.allMoves[12]);
                    artificial = true;
                    totalEXP = 1400;
                    multi = 1.6f;
                    break;
                case EnemyType.ElementalEx:
                    // Next(5) gives 0 to 4, so the cast receives 1 to 5 and never 0.
                    element = (Element)(new Random().Next(5) + 1);
                    name = "ELEMENTAL EX";
                    totalEXP = 1600;
                    artificial = true;
                    moves.Add(Move.allMoves[12]);
                    moves.Add(Move.allMoves[13]);
                    moves.Add(Move.allMoves[14]);
                    moves.Add(Move.allMoves[15]);
                    moves.Add(Move.allMoves[11]);
                    moves.Add(Move.allMoves[9]);
                    moves.Add(Move.allMoves[8]);
                    multi = 1.8f;
                    break;
            }

            // Scales the base stats by the type's multiplier with Math.Round, which rounds halves
            // to even. FIGHTER at 1.2 gets maxHP 30, ATK 12, DEF 6, SPC 12 and AGI 120.
            maxHP = (int)Math.Round(maxHP * multi);
            ATK = (int)Math.Round(ATK * multi);
            DEF = (int)Math.Round(DEF * multi);
            AGI = (int)Math.Round(AGI * multi);
            SPC = (int)Math.Round(SPC * multi);

            ApplyTraits();
        }

        /// <summary>
        /// Converts serialized data into a creature object.
        /// </summary>
        /// <param name="serialization"></param>
        public Creature(byte[] serialization)
        {
            moves = new List<Move>();
            traits = new List<Trait>();

            // ReadByte returns -1 past the end, and TwoBytes and FourBytes cast that to 255, so a
            // short array yields 255-filled values instead of an exception.
            MemoryStream stream = new MemoryStream(serialization);

            //get the important lengths to pull from file
            version = stream.ReadByte();

            // Header after the version: one byte each for the name, code and owner lengths and the
            // move count, then a two-byte trait count.
            int nameLength = stream.ReadByte();
            int codeLength = stream.ReadByte();
            int ownerLength = stream.ReadByte();
            int movesCount = stream.ReadByte();
            int traitsCount = TwoBytes(stream.ReadByte(), stream.ReadByte());

            //read the name!
            byte[] nameBytes = new byte[nameLength];
            // Near the end of the stream Read may fill fewer bytes than asked, and the rest of the
            // array stays 0.
            stream.Read(nameBytes, 0, nameLength);
            name = Encoding.ASCII.GetString(nameBytes);

            //read the code
            byte[] codeBytes = new byte[codeLength];
            stream.Read(codeBytes, 0, codeLength);
            code = Encoding.ASCII.GetString(codeBytes);

            //read the owner!
            byte[] ownerBytes = new byte[ownerLength];
            stream.Read(ownerBytes, 0, ownerLength);
            owner = Encoding.ASCII.GetString(ownerBytes);

            //read the moves!
            for (int i = 0; i < movesCount; i++)
            {
                int moveIndex = TwoBytes(stream.ReadByte(), stream.ReadByte());
                // Out-of-range indices are skipped, so a creature can end up with fewer moves than
                // movesCount.
                if (moveIndex >= 0 && moveIndex < Move.allMoves.Count)
                    moves.Add(Move.allMoves[moveIndex]);
            }

            //read the traits!
            for (int i = 0; i < traitsCount; i++)
            {
                int traitIndex = TwoBytes(stream.ReadByte(), stream.ReadByte());
                // Same for traits: an unknown index is dropped without error.
                if (traitIndex >= 0 && traitIndex < Trait.allTraits.Count)
                    traits.Add(Trait.allTraits[traitIndex]);
            }

            //read the health
            maxHP = TwoBytes(stream.ReadByte(), stream.ReadByte()); //our MAX hp
            HP = maxHP; //forget current hp, unserialize will contstruct a max health creature

            ATK = TwoBytes(stream.ReadByte(), stream.ReadByte());
            DEF = TwoBytes(stream.ReadByte(), stream.ReadByte());
            SPC = TwoBytes(stream.ReadByte(), stream.ReadByte());
            AGI = TwoBytes(stream.ReadByte(), stream.ReadByte());

            // EXP and totalEXP take four bytes each, most significant byte first.
            EXP = FourBytes(stream.ReadByte(), stream.ReadByte(), stream.ReadByte(), stream.ReadByte());
            totalEXP = FourBytes(stream.ReadByte(), stream.ReadByte(), stream.ReadByte(), stream.ReadByte());

            // An unknown element byte leaves the field at its NORMAL initializer.
            switch (stream.ReadByte())
            {
                case 0:
                    element = Element.NORMAL;
                    break;
                case 1:
                    element = Element.FIRE;
                    break;
                case 2:
                    element = Element.WATER;
                    break;
                case 3:
                    element = Element.GRASS;
                    break;
                case 4:
                    element = Element.LIGHT;
                    break;
                case 5:
                    element = Element.DARK;
                    break;
            }


            ApplyTraits(); //apply trait changes
        }

        /// <summary>
        /// Converts two bytes of data into an integer.
        /// Used with serialization.
        /// </summary>
        /// <param name="byte1"></param>
        /// <param name="byte2"></param>
        /// <returns></returns>
        public static int TwoBytes(int byte1, int byte2)
        {
            // The byte cast keeps the low 8 bits, so a -1 from ReadByte becomes 255. TwoBytes(1,
            // 44) = 300.
            byte1 = (byte)byte1;
            byte2 = (byte)byte2;

            return byte1 * 256 + byte2;
        }

        /// <summary>
        /// Converts four bytes of data into an integer.
        /// Used with serialization.
        /// </summary>
        /// <param name="byte1"></param>
        /// <param name="byte2"></param>
        /// <param name="byte3"></param>
        /// <param name="byte4"></param>
        /// <returns></returns>
        public static int FourBytes(int byte1, int byte2, int byte3, int byte4)
        {
            //make sure these are the right type
            byte1 = (byte)byte1;
            byte2 = (byte)byte2;
            byte4 = (byte)byte4;
            byte3 = (byte)byte3;

            // Big-endian: FourBytes(0, 1, 0, 44) = 65580. A first byte of 128 or more overflows
            // into a negative int in the default unchecked context.
            return byte1*256*256*256 + byte2*256*256 + byte3*256 + byte4;
        }

        #endregion

        #region Health
        /// <summary>
        /// Applies the effects of a creatures traits to it's stats
        /// </summary>
        public void ApplyTraits()
        {
            // A player's creature takes its element from its traits alone, NORMAL if none sets
            // one; an enemy keeps the element its type gives it unless a trait sets another.
            if (!artificial)
                element = Element.NORMAL; //reset the element

            for (int i = 0; i < traits.Count; i++)
            {
                // Traits apply in list order.
                traits[i].ApplyTrait(this);
            }
        }

        /// <summary>
        /// Creates a sprite representing the practically abstract data of a creaturre
        /// that the gamer will have pet "Aww, bless"
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public Sprite CreateSprite(int x, int y)
        {

            // Starts with no layers; the body is added below, and a "light" layer only for LIGHT.
            LayeredSprite ret = SpriteEngine.CreateLayeredSprite(new Sprite[0], new string[0], x, y);

            if (artificial)
            {
                // Enemy sprites look up a texture by the creature's name, so each enemy name such
                // as "DUMMY EX" needs a matching key in SpriteEngine.textures.
                ret.AddLayer("body", new Sprite(SpriteEngine.textures[name], new Vector2(x,y)));
            }
            else
            {
                string texture = "round";

                // Checked in order and later matches win, so with traits 7 and 10 the body is
                // "tiny". Without any of types 6 to 11 it stays "round".
                if (HasTrait(6))
                    texture = "round";
                if (HasTrait(7))
                    texture = "normalround";
                if (HasTrait(8))
                    texture = "smallarmor";
                if (HasTrait(9))
                    texture = "armor";
                if (HasTrait(10))
                    texture = "tiny";
                if(HasTrait(11))
                    texture = "large";

                ret.AddLayer("body", new Sprite(SpriteEngine.textures[texture], new Vector2(x, y)));
            }

            switch (element)
            {
                case Element.FIRE:
                    ret.GetLayer("body").sprite.color = Color.Red;
                    break;
                case Element.WATER:
                    ret.GetLayer("body").sprite.color = Color.Aqua;
                    break;
                case Element.GRASS:
                    ret.GetLayer("body").sprite.color = Color.LightGreen;
                    break;
                // LIGHT keeps the body colour and gets an extra layer instead of a tint.
                case Element.LIGHT:
                    ret.AddLayer("light", new Sprite(SpriteEngine.textures["light"], ret.position));
                    break;
                case Element.DARK:
                    ret.GetLayer("body").sprite.color = Color.DarkGray;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Get's the change in a certain stat from the traits.
        /// </summary>
        /// <returns></returns>
        public int GetMaxHP()
        {
            // Multiplies by every trait's factor and floors once at the end. maxHP 25 with factors
            // 1.5 and 0.5 gives 18.75, returned as 18. The other getters below work the same way.
            float cur = maxHP;
            for (int i = 0; i < traits.Count; i++)
            {
                cur *= traits[i].HPChange;
            }

            return (int)Math.Floor(cur);
        }
        public int GetATK()
        {
            float cur = ATK;
            for (int i = 0; i < traits.Count; i++)
            {
                cur *= traits[i].ATKChange;
            }

            return (int)Math.Floor(cur);
        }
        public int GetDEF()
        {
            float cur = DEF;
            for (int i = 0; i < traits.Count; i++)
            {
                cur *= traits[i].DEFChange;
            }

            return (int)Math.Floor(cur);
        }
        public int GetSPC()
        {
            float cur = SPC;
            for (int i = 0; i < traits.Count; i++)
            {
                cur *= traits[i].SPCChange;
            }

            return (int)Math.Floor(cur);
        }
        public int GetAGI()
        {
            float cur = AGI;
            for (int i = 0; i < traits.Count; i++)
            {
                cur *= traits[i].AGIChange;
            }

            return (int)Math.Floor(cur);
        }
        #endregion

        #region Changes
        /// <summary>
        /// Added experience points to the creatures total
        /// When you add alot of exp, it will get much more
        /// of the creature, and if you put very little in,
        /// the creature won't get as much
        /// </summary>
        /// <param name="powerRating">The power of the creature we're getting exp
        /// from... defeating a level 200 penguin gets us alot of EXP vs a 
        /// level 10 fish</param>
        /// <returns></returns>
        public int GainExperience(int powerRating)
        {
            //then out total is 100, and our power rating is 200, we get 50 extra EXP in
            float awardAmount = (powerRating / (float)totalEXP) * 25;

            // Any positive powerRating gives at least 1. Power 150 against totalEXP 400 gives
            // 9.375, awarded as 10.
            int award = (int)Math.Ceiling(awardAmount); //round any decimal up to whole num

            EXP += award;
            // Because the award also raises totalEXP, repeated wins at the same power rating yield
            // shrinking awards.
            totalEXP += award; //make the want to get level up a little harder

            return award;
        }

        /// <summary>
        /// The creature will learn the given move if they don't already have 8 moves
        /// </summary>
        /// <param name="move"></param>
        /// <returns></returns>
        public bool LearnMove(Move move)
        {
            // Only the count is capped at 8; the same move can be added twice.
            if (moves.Count < 8)
            {
                moves.Add(move);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Learns a trait, if the trait is already in their trait list,
        /// the new trait will overwrite the old one!
        /// </summary>
        /// <param name="trait"></param>
        public void LearnTrait(Trait trait)
        {
            //search for any similair trait; a older trait that is in
            //the same group as the new trait to be added.
            int oldTrait = -1;

            // If several traits share the group, only the last one found is removed.
            for (int i = 0; i < traits.Count; i++)
            {
                if (traits[i].group == trait.group)
                    oldTrait = i;
            }

            //if we found any trait that should be erased..
            if (oldTrait != -1)
                traits.RemoveAt(oldTrait);

            traits.Add(trait);
            // Recomputes the element from the new trait set.
            ApplyTraits();
        }

        /// <summary>
        /// Searches through the creature's trait list
        /// for the given trait type.
        /// </summary>
        /// <param name="number"></param>
        public bool HasTrait(int number)
        {
            //search for the trait
            for (int i = 0; i < traits.Count; i++)
            {
                // Matches on the trait's type field, not on its position in the list.
                if (traits[i].type == number)
                    return true;
            }

            return false; //couldn't find it.
        }

        /// <summary>
        /// Fully restores a creature to its maximum health
        /// including moves back
        /// </summary>
        public void FullHeal()
        {
            // Restores to the trait-adjusted value from GetMaxHP, not to the raw maxHP field.
            HP = GetMaxHP();
            for (int i = 0; i < moves.Count; i++)
            {
                Move m = moves[i];
                m.pp = m.maxPP;
                // Stores the changed move back into the list slot.
                moves[i] = m;
            }
        }

        /// <summary>
        /// allows some one else to tweak the PP left of a given move
        /// </summary>
        /// <param name="moveType"></param>
        /// <param name="ppLeft"></param>
        public void ChangePP(int moveType, int ppLeft)
        {
            // Every move of that type is changed, and ppLeft is stored as given without comparing
            // it to maxPP.
            for (int i = 0; i < moves.Count; i++)
            {
                Move m = moves[i];
                if (m.type == moveType)
                {
                    m.pp = ppLeft;
                    moves[i] = m;
                }
            }
        }
        #endregion

        #region serialization

        /// <summary>
        /// Serialize the object to and array of bytes
        /// </summary>
        public byte[] Serialize()
        {
            List<byte> bytes = new List<byte>();

            // Length and count fields are single bytes, so a name, code or owner over 255
            // characters, or more than 255 moves, has its length stored modulo 256.
            bytes.Add((byte)VERSION); //version is always first
            bytes.Add((byte)pass.Length); //the length of the pass code, one byte
            bytes.Add((byte)name.Length); //the size of the name in bytes
            bytes.Add((byte)code.Length); //length of the alphanum code
            bytes.Add((byte)owner.Length); //the size of the owner name in bytes
            bytes.Add((byte)moves.Count);  //the number of moves

            byte[] convert2 = toTwoBytes(traits.Count); //turn two bytes we can store
            bytes.Add(convert2[0]);
            bytes.Add(convert2[1]);

            for (int i = 0; i < pass.Length; i++)
            {
                bytes.Add(pass[i]);
            }

            //convert our name to bytes
            convert2 = Encoding.ASCII.GetBytes(name);

            // ASCII gives one byte per character, so looping over name.Length copies every encoded
            // byte. Non-ASCII characters are stored as '?'.
            for (int i = 0; i < name.Length; i++)
            {
                bytes.Add(convert2[i]);
            }

            //convert our code to bytes
            convert2 = Encoding.ASCII.GetBytes(code);

            for (int i = 0; i < code.Length; i++)
            {
                bytes.Add(convert2[i]);
            }

            //convert our owner name to bytes
            convert2 = Encoding.ASCII.GetBytes(owner);

            for (int i = 0; i < owner.Length; i++)
            {
                bytes.Add(convert2[i]);
            }

            //we have to serialize the index of the move in the GLOBAL move list, so
            //we can un-serialize the data into any creature!
            for (int i = 0; i < moves.Count; i++)
            {
                // The move's type is written as the index the reader uses to look it up in
                // Move.allMoves.
                convert2 = toTwoBytes(moves[i].type);
                bytes.Add(convert2[0]);
                bytes.Add(convert2[1]);
            }

            //serialize the traits
            for (int i = 0; i < traits.Count; i++)
            {
                convert2 = toTwoBytes(traits[i].type);
                bytes.Add(convert2[0]);
                bytes.Add(convert2[1]);
            }

            // add the creatures health
            convert2 = toTwoBytes(maxHP); bytes.Add(convert2[0]); bytes.Add(convert2[1]);

            // Raw stats are stored here, not the trait-adjusted ones; the Get methods recompute
            // trait effects from them.
            convert2 = toTwoBytes(ATK); bytes.Add(convert2[0]); bytes.Add(convert2[1]);
            convert2 = toTwoBytes(DEF); bytes.Add(convert2[0]); bytes.Add(convert2[1]);
            convert2 = toTwoBytes(SPC); bytes.Add(convert2[0]); bytes.Add(convert2[1]);
            convert2 = toTwoBytes(AGI); bytes.Add(convert2[0]); bytes.Add(convert2[1]);

            //convert the experence data up to a bigger bucket.
            byte[] convert4 = toFourBytes(EXP); bytes.Add(convert4[0]); bytes.Add(convert4[1]); bytes.Add(convert4[2]); bytes.Add(convert4[3]);
            convert4 = toFourBytes(totalEXP); bytes.Add(convert4[0]); bytes.Add(convert4[1]); bytes.Add(convert4[2]); bytes.Add(convert4[3]);

            //now for the easy part, element!
            byte elementByte = 0;
            // Codes 0 to 5 must stay in step with the element switch in the deserializing
            // constructor.
            switch (element)
            {
                case Element.NORMAL:
                    elementByte = 0;
                    break;
                case Element.FIRE:
                    elementByte = 1;
                    break;
                case Element.WATER:
                    elementByte = 2;
                    break;
                case Element.GRASS:
                    elementByte = 3;
                    break;
                case Element.LIGHT:
                    elementByte = 4;
                    break;
                case Element.DARK:
                    elementByte = 5;
                    break;
            }
            bytes.Add(elementByte);

            //Finally.. the amount of HP... not used, included for possible future hacking protection?
            convert2 = toTwoBytes(GetMaxHP());
            bytes.Add(convert2[0]);
            bytes.Add(convert2[1]);

            convert2 = toTwoBytes(GetATK());
            bytes.Add(convert2[0]);
            bytes.Add(convert2[1]);

            convert2 = toTwoBytes(GetDEF());
            bytes.Add(convert2[0]);
            bytes.Add(convert2[1]);

            convert2 = toTwoBytes(GetSPC());
            bytes.Add(convert2[0]);
            bytes.Add(convert2[1]);

            convert2 = toTwoBytes(GetAGI());
            bytes.Add(convert2[0]);
            bytes.Add(convert2[1]);
            
            return bytes.ToArray();
        }

        /// <summary>
        /// Most significant byte first, so 300 becomes {1, 44}. Only 0 to 65535 round-trip through
        /// TwoBytes.
        /// </summary>
        public byte[] toTwoBytes(int source)
        {
            //convert an int to a two byte structure, most significant byte first
            byte[] bytes = new byte[2];

            bytes[0] = (byte)Math.Floor(source / 256f);
            bytes[1] = (byte)(source - bytes[0] * 256);

            return bytes;
        }

        public byte[] toFourBytes(int source)
        {
            byte[] all = new byte[4];

            // 16777216 is 256 cubed. Each step takes off the top byte before the next division.
            all[0] = (byte)Math.Floor(source / 16777216f);
            source -= all[0] * 256 * 256 * 256;

            all[1] = (byte)Math.Floor(source / 65536f);
            source -= all[1] * 256 * 256;

            all[2] = (byte)Math.Floor(source / 256f);

            all[3] = (byte)(source - (all[0] * 256));

            return all;
        }
        #endregion
    }
}
