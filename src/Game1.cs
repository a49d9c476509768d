/*
 * Runs the game loop. The constructor sets the content root and hands an 800 by 600 surface to the
 * sprite engine. Initialize fills the move and trait tables, and LoadContent loads sprites and
 * audio and then starts the game through Main. Each Update steps the sprite engine and input, then
 * passes the frame to combat or menu logic according to Main.currentMenu. Draw clears to black and
 * lets the sprite engine render.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using VBXSE;

namespace DIGIEVO
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        public Game1()
            : base()
        {
            Content.RootDirectory = "Content";
            SpriteEngine.Initialize(this, 800, 600);
        }

        protected override void Initialize()
        {
            // The tables are filled before base.Initialize, which triggers LoadContent, so they
            // already exist when StartGame runs.
            Move.InitAllMoves();
            Trait.InitAllTraits();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            SpriteEngine.LoadContent();
            Audio.LoadContent(this);
            Main.StartGame();
        }

        protected override void UnloadContent()
        {
            
        }

        protected override void Update(GameTime gameTime)
        {
            SpriteEngine.Update(gameTime);
            Input.Update();
            // Every listed menu except Combat shares Menu.Update. A value with no case, such as
            // Chat, gets no per-screen update that frame.
            switch (Main.currentMenu)
            {
                case Main.Menus.Combat: Combat.Update(gameTime); break;
                case Main.Menus.Main: Menu.Update(gameTime); break;
                case Main.Menus.Profile: Menu.Update(gameTime); break;
                case Main.Menus.Moves: Menu.Update(gameTime); break;
                case Main.Menus.Traits: Menu.Update(gameTime); break;
                case Main.Menus.EvolveKey: Menu.Update(gameTime); break;
                case Main.Menus.NameCreature: Menu.Update(gameTime); break;
                case Main.Menus.ListOfEnemies: Menu.Update(gameTime); break;
                case Main.Menus.CustomBattle: Menu.Update(gameTime); break;
                case Main.Menus.AutoBattle: Menu.Update(gameTime); break;
                case Main.Menus.OnlineBattle: Menu.Update(gameTime); break;
                case Main.Menus.Hosting: Menu.Update(gameTime); break;
                case Main.Menus.Joining: Menu.Update(gameTime); break;
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            SpriteEngine.Draw(gameTime);
            base.Draw(gameTime);
        }
    }
}
