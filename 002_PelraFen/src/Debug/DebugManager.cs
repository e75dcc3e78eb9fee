/*
 * Gathers shared debug drawing resources in a game component. It starts disabled and hidden, with
 * its own content manager rooted at Content/Debug. LoadContent creates the sprite batch, loads the
 * debug font and builds a one-pixel white texture.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace PelraFen.Debug
{
    public class DebugManager : DrawableGameComponent
    {
        public ContentManager Content { get; private set; }
        public SpriteBatch SpriteBatch { get; private set; }
        public Texture2D WhiteTexture { get; private set; }
        public SpriteFont DebugFont { get; private set; }

        public DebugManager(Game game) : base(game)
        {
            // Registers under its own type so other code can fetch it from Game.Services; a second
            // instance for the same game would make AddService throw.
            game.Services.AddService(typeof (DebugManager), this);

            Content = new ContentManager(game.Services) {RootDirectory = "Content/Debug"};
            Enabled = false;
            Visible = false;
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            
            DebugFont = Content.Load<SpriteFont>("DebugFont");
			WhiteTexture = new Texture2D(GraphicsDevice, 1, 1);
			var data = new[] {Color.White};
			WhiteTexture.SetData(data);

            base.LoadContent();
        }
    }
}
