// Stand-in for the game class of the NuclearWinter UI toolkit (NuclearWinter.NuclearGame), which
// no registry serves: it owns the graphics settings and the state manager, and its Update and
// Draw drive the current state.
using Microsoft.Xna.Framework;
using NuclearWinter.GameFlow;

namespace NuclearWinter
{
    public class NuclearGame : Game
    {
        public NuclearGame(bool debugMode)
        {
            Graphics = new GraphicsDeviceManager(this);
            GameStateMgr = new GameStateMgr();
        }

        public GraphicsDeviceManager Graphics { get; }

        public GameStateMgr GameStateMgr { get; }

        protected override void Update(GameTime gameTime)
        {
            GameStateMgr.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        protected override void Draw(GameTime gameTime)
        {
            GameStateMgr.Draw();
        }
    }
}
