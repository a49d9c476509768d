// Stand-in for the VBXSE sprite engine, which no package registry serves: a small working
// replacement written from the game's calls. It keeps the objects on screen and draws them
// with MonoGame's SpriteBatch, back to front by depth (a lower depth is nearer the front).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VBXSE
{
    public static class SpriteEngine
    {
        /// <summary>
        /// The loaded textures by name: Content/Textures/NAME.png.
        /// </summary>
        public static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        static Game game;
        static GraphicsDeviceManager graphics;
        static SpriteBatch spriteBatch;
        internal static SpriteFont font;

        // In the order made; the network thread makes and erases while the game thread draws, so
        // every use takes the lock.
        static readonly List<GObject> objects = new List<GObject>();

        public static void Initialize(Game game, int width, int height)
        {
            SpriteEngine.game = game;
            graphics = new GraphicsDeviceManager(game);
            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
        }

        public static void LoadContent()
        {
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
            font = game.Content.Load<SpriteFont>("Font");
            foreach (string file in Directory.GetFiles(Path.Combine(game.Content.RootDirectory, "Textures"), "*.png"))
                textures[Path.GetFileNameWithoutExtension(file)] = Texture2D.FromFile(game.GraphicsDevice, file, DefaultColorProcessors.PremultiplyAlpha);
        }

        /// <summary>
        /// Nothing here moves by itself: the game moves its sprites.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
        }

        public static void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            lock (objects)
            {
                // OrderByDescending is stable, so equal depths keep the order they were made in.
                foreach (GObject o in objects.OrderByDescending(o => o.depth))
                    if (o.enabled)
                        o.Draw(spriteBatch, o.position);
            }
            spriteBatch.End();
        }

        public static void ToggleFullscreen()
        {
            graphics.ToggleFullScreen();
        }

        /// <summary>
        /// Erases everything.
        /// </summary>
        public static void Nuke()
        {
            lock (objects) objects.Clear();
        }

        public static void EraseGObject(GObject gObject)
        {
            lock (objects) objects.Remove(gObject);
        }

        static T Add<T>(T gObject) where T : GObject
        {
            lock (objects) objects.Add(gObject);
            return gObject;
        }

        public static Sprite CreateSprite(string texture, int x, int y, int scale = 1)
        {
            return CreateMultiSprite(new string[] { texture }, x, y, scale);
        }

        public static Sprite CreateMultiSprite(string[] textures, int x, int y, int scale = 1)
        {
            return Add(new Sprite(textures.Select(t => SpriteEngine.textures[t]).ToArray(), new Vector2(x, y), scale));
        }

        public static GText CreateGText(string text, int x, int y)
        {
            return Add(new GText(text, new Vector2(x, y)));
        }

        public static LayeredSprite CreateLayeredSprite(Sprite[] layers, string[] names, int x, int y)
        {
            LayeredSprite sprite = new LayeredSprite(new Vector2(x, y));
            for (int i = 0; i < layers.Length; i++)
                sprite.AddLayer(names[i], layers[i]);
            return Add(sprite);
        }
    }

    /// <summary>
    /// Anything the engine draws.
    /// </summary>
    public abstract class GObject
    {
        public Vector2 position;
        public float depth = 0;
        public bool enabled = true;

        public void SetX(float x)
        {
            position.X = x;
        }

        public void SetY(float y)
        {
            position.Y = y;
        }

        internal abstract void Draw(SpriteBatch batch, Vector2 at);
    }

    /// <summary>
    /// One or more textures, of which currentImage shows.
    /// </summary>
    public class Sprite : GObject
    {
        public Color color = Color.White;
        public int currentImage = 0;
        readonly Texture2D[] images;
        readonly float scale;

        internal Sprite(Texture2D[] images, Vector2 position, float scale)
        {
            this.images = images;
            this.position = position;
            this.scale = scale;
        }

        /// <summary>
        /// A sprite that is not on screen until something draws it, such as a layer.
        /// </summary>
        public Sprite(Texture2D texture, Vector2 position) : this(new Texture2D[] { texture }, position, 1)
        {
        }

        internal override void Draw(SpriteBatch batch, Vector2 at)
        {
            if (currentImage >= 0 && currentImage < images.Length)
                batch.Draw(images[currentImage], at, null, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }
    }

    /// <summary>
    /// Named sprites drawn one over the other, in the order added, at this sprite's position.
    /// </summary>
    public class LayeredSprite : Sprite
    {
        public class Layer
        {
            public string name;
            public Sprite sprite;
        }

        readonly List<Layer> layers = new List<Layer>();

        internal LayeredSprite(Vector2 position) : base(new Texture2D[0], position, 1)
        {
        }

        public void AddLayer(string name, Sprite sprite)
        {
            lock (layers) layers.Add(new Layer { name = name, sprite = sprite });
        }

        public Layer GetLayer(string name)
        {
            lock (layers) return layers.First(l => l.name == name);
        }

        internal override void Draw(SpriteBatch batch, Vector2 at)
        {
            lock (layers)
                foreach (Layer layer in layers)
                    layer.sprite.Draw(batch, at);
        }
    }

    /// <summary>
    /// Text in the engine's font; it may hold line breaks.
    /// </summary>
    public class GText : GObject
    {
        public string text;

        internal GText(string text, Vector2 position)
        {
            this.text = text;
            this.position = position;
        }

        internal override void Draw(SpriteBatch batch, Vector2 at)
        {
            batch.DrawString(SpriteEngine.font, text, at, Color.White);
        }
    }
}
