// Stand-in for the game flow of the NuclearWinter UI toolkit (NuclearWinter.GameFlow): states
// with Start, Stop, Update and Draw, and a manager that switches them on the game loop. Fades
// stay plain: a state shows at once.
namespace NuclearWinter.GameFlow
{
    public abstract class GameState
    {
        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }

        public abstract void Update(float elapsedTime);

        public abstract void Draw();
    }

    public abstract class GameStateFadeTransition<TGame> : GameState
        where TGame : NuclearGame
    {
        protected GameStateFadeTransition(TGame game)
        {
            Game = game;
        }

        protected TGame Game { get; }
    }

    /// <summary>
    /// A switch may be asked for from any thread; it takes effect on the next Update of the game
    /// loop, which stops the old state and starts the new one.
    /// </summary>
    public class GameStateMgr
    {
        private readonly object switchLock = new object();

        private GameState currentState;

        private GameState nextState;

        public void SwitchState(GameState state)
        {
            lock (switchLock)
            {
                nextState = state;
            }
        }

        internal void Update(float elapsedTime)
        {
            GameState startingState;
            lock (switchLock)
            {
                startingState = nextState;
                nextState = null;
            }

            if (startingState != null)
            {
                currentState?.Stop();
                currentState = startingState;
                currentState.Start();
            }

            currentState?.Update(elapsedTime);
        }

        internal void Draw()
        {
            currentState?.Draw();
        }
    }
}
