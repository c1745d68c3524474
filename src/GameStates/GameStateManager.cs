/*
 * Switches the game among the summary, player detail and error screens. Each call builds a fresh
 * state and hands it to the game's state manager, all under one shared lock so that concurrent
 * switch requests through this object run one at a time.
 */
namespace StoCombatLogHUD.GameStates
{
    public class GameStateManager
    {
        #region Private Properties

        private Main Game { get; set; }

        #endregion



        #region Private Fields

        /// <summary>
        /// The lock belongs to this instance, so it only orders switches made through the same
        /// manager.
        /// </summary>
        private readonly object gameStateLockObject = new object();

        #endregion



        #region Constructors

        public GameStateManager(Main game)
        {
            Game = game;
        }

        #endregion

        #region Public methods

        public void DisplaySummary()
        {
            lock (gameStateLockObject)
            {
                var newState = new SummaryDisplayState(Game);
                Game.GameStateMgr.SwitchState(newState);
            }
        }

        /// <summary>
        /// playerName is passed unchanged to the new detail state.
        /// </summary>
        public void DisplayDetails(string playerName)
        {
            lock (gameStateLockObject)
            {
                var newState = new DetailDisplayState(Game, playerName);
                Game.GameStateMgr.SwitchState(newState);
            }
        }

        public void DisplayException(string exception)
        {
            lock (gameStateLockObject)
            {
                var newState = new ExceptionState(Game, exception);
                Game.GameStateMgr.SwitchState(newState);
            }
        }

        #endregion
    }
}
