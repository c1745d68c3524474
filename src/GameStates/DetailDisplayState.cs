/*
 * Shows one player's detailed combat statistics as a three-column table with a Back button that
 * returns to the summary. The constructor builds the widget tree once. Start puts the tree on the
 * main screen and subscribes to the game's CombatLogChanged event, and Stop unsubscribes. The
 * event handler only sets a flag under a lock. Update tests and clears that flag, and when it was
 * set it rebuilds every row from Game.CombatLogStatistics, so many events before one frame cause a
 * single rebuild.
 */
using Microsoft.Xna.Framework;
using NuclearWinter.GameFlow;
using NuclearWinter.UI;
using StoCombatLogHUD.Parsing;
using StoCombatLogHUD.Statistics.StatisticsEntries;
using StoCombatLogHUD.Toolkit;
using StoCombatLogHUD.Toolkit.ExtensionMethods;
using System.Linq;

namespace StoCombatLogHUD.GameStates
{
    public class DetailDisplayState : GameStateFadeTransition<Main>
    {
        private ListView DetailedStatistics { get; set; }

        private Panel DisplayPanel { get; set; }

        /// <summary>
        /// Key looked up in Game.CombatLogStatistics.Statistics; exactly one key must equal it or
        /// Update throws.
        /// </summary>
        private string PlayerName { get; set; }

        /// <summary>
        /// Starts true so the first Update fills the table without waiting for an event; it is read
        /// and written only under combatLogLockObject.
        /// </summary>
        private bool combatLogChanged = true;

        private readonly object combatLogLockObject = new object();

        public DetailDisplayState(Main game, string playerName)
            : base(game)
        {
            PlayerName = playerName;

            // Width is the screen width less 50 pixels and height is 380, both fixed at
            // construction.
            DetailedStatistics = new ListView(Game.MainScreen)
            {
                AnchoredRect = AnchoredRect.CreateTopLeftAnchored(0, 0, Game.MainScreen.Width - 50, 380),
            };
            DetailedStatistics.Columns.AddRange(new[]
            {
                new ListViewColumn(DetailedStatistics, "Statistic", 250).Perform(column => column.Label.Font = Game.UIStyle.LargeFont),
                new ListViewColumn(DetailedStatistics, "Total Value", 150).Perform(column => column.Label.Font = Game.UIStyle.LargeFont),
                new ListViewColumn(DetailedStatistics, "Per Second", 150).Perform(column => column.Label.Font = Game.UIStyle.LargeFont),
            });

            var playerNameLabel = new Label(Game.MainScreen, playerName, Color.ForestGreen)
            {
                Font = Game.UIStyle.ExtraLargeFont
            };

            // Clicking Back hands control to the summary state through GameStateManager.
            var backButton = new Button(Game.MainScreen, "Back")
            {
                Font = Game.UIStyle.MediumFont,
                ClickHandler = button => Game.GameStateManager.DisplaySummary()
            };

            // Vertical stack inset by 5 pixels holding the name label, then the table, then a
            // 110-pixel-wide Back button.
            DisplayPanel = new Panel(Game.MainScreen, Game.UIStyle.Panel, Game.UIStyle.PanelCornerSize).Perform(mainPanel => mainPanel.AddChild(new BoxGroup(Game.MainScreen, Orientation.Vertical, 0, Anchor.Start) { AnchoredRect = AnchoredRect.CreateFull(5) }.
                Perform(mainGroup =>
                {
                    mainGroup.AddChild(playerNameLabel);
                    mainGroup.AddChild(DetailedStatistics);
                    mainGroup.AddChild(backButton.Perform(button => button.AnchoredRect = AnchoredRect.CreateTopLeftAnchored(0, 0, 110, Game.UIStyle.DefaultButtonHeight)));
                })));
        }

        public override void Update(float elapsedTime)
        {
            if (HasCombatLogChanged())
            {
                // Single throws when no statistics key equals PlayerName, and also when more than
                // one does.
                var playerStatistics = Game.CombatLogStatistics.Statistics.Single(pair => pair.Key == PlayerName);
                // Rows are cleared and re-added in the order below, so no stale values from the
                // previous rebuild remain.
                DetailedStatistics.Rows.Clear();
                // Kills is a count of damage entries carrying the Kill flag, wrapped in a
                // StatisticValue with only TotalValue set, so its per-second column shows the
                // default value; the two percentage rows below are built the same way.
                DetailedStatistics.Rows.Add(CreateListViewRowForStatisticsEntry("Kills", new StatisticValue { TotalValue = playerStatistics.Value.TotalDamage.Count(CombatLogEntry.CombatFlags.Kill) }));
                DetailedStatistics.Rows.Add(CreateListViewRowForStatisticsEntry("Overall Damage", playerStatistics.Value.TotalDamage[CombatLogEntry.CombatFlags.Any]));
                DetailedStatistics.Rows.Add(CreateListViewRowForStatisticsEntry("Critical Damage", playerStatistics.Value.TotalDamage[CombatLogEntry.CombatFlags.Critical]));
                DetailedStatistics.Rows.Add(CreateListViewRowForStatisticsEntry("Critical Hits (%)", new StatisticValue { TotalValue = playerStatistics.Value.TotalDamage.Percentage(CombatLogEntry.CombatFlags.Critical) }));
                DetailedStatistics.Rows.Add(CreateListViewRowForStatisticsEntry("Miss Hits (%)", new StatisticValue { TotalValue = playerStatistics.Value.TotalDamage.Percentage(CombatLogEntry.CombatFlags.Miss) }));
                DetailedStatistics.Rows.Add(CreateListViewRowForStatisticsEntry("Peak Damage", playerStatistics.Value.PeakDamage[CombatLogEntry.CombatFlags.Any]));
                DetailedStatistics.Rows.Add(CreateListViewRowForStatisticsEntry("Damage to Shields", playerStatistics.Value.DamageToShields[CombatLogEntry.CombatFlags.Any]));
                DetailedStatistics.Rows.Add(CreateListViewRowForStatisticsEntry("Damage to Hull", playerStatistics.Value.DamageToHull[CombatLogEntry.CombatFlags.Any]));
                DetailedStatistics.Rows.Add(CreateListViewRowForStatisticsEntry("Pet Damage", playerStatistics.Value.PetDamage[CombatLogEntry.CombatFlags.Any]));
                DetailedStatistics.Rows.Add(CreateListViewRowForStatisticsEntry("Overall Healing", playerStatistics.Value.TotalHealing[CombatLogEntry.CombatFlags.Any]));
                DetailedStatistics.Rows.Add(CreateListViewRowForStatisticsEntry("Shield Healing", playerStatistics.Value.ShieldHealing[CombatLogEntry.CombatFlags.Any]));
                DetailedStatistics.Rows.Add(CreateListViewRowForStatisticsEntry("Hull Healing", playerStatistics.Value.HullHealing[CombatLogEntry.CombatFlags.Any]));
                DetailedStatistics.Rows.Add(CreateListViewRowForStatisticsEntry("Dummy", new StatisticValue()));
            }

            // Update and layout run every frame, not only after a rebuild, so the list keeps
            // handling input and newly added rows get positioned.
            DetailedStatistics.Update(elapsedTime);
            DetailedStatistics.DoLayout(DetailedStatistics.LayoutRect);
        }

        /// <summary>
        /// Turns a name and a StatisticValue into a row of three text cells; both numbers are
        /// formatted by GameHelpers.StatisticsValueToString.
        /// </summary>
        private ListViewRow CreateListViewRowForStatisticsEntry(string entryName, StatisticValue value)
        {
            return new ListViewRow(
                new ListViewTextCell(DetailedStatistics, entryName),
                new ListViewTextCell(DetailedStatistics, GameHelpers.StatisticsValueToString(value.TotalValue)),
                new ListViewTextCell(DetailedStatistics, GameHelpers.StatisticsValueToString(value.ValuePerSecond)));
        }

        /// <summary>
        /// Empty because Main.Draw draws MainScreen, which holds DisplayPanel after Start.
        /// </summary>
        public override void Draw()
        {
        }

        /// <summary>
        /// Subscribing here and unsubscribing in Stop keeps a stopped state from receiving events
        /// raised by the long-lived Main instance.
        /// </summary>
        public override void Start()
        {
            Game.SetMainScreenContent(DisplayPanel);
            Game.CombatLogChanged += OnCombatLogChanged;
            base.Start();
        }

        public override void Stop()
        {
            Game.CombatLogChanged -= OnCombatLogChanged;
            base.Stop();
        }

        /// <summary>
        /// Only sets the flag under the lock; the table is rebuilt later in Update.
        /// </summary>
        private void OnCombatLogChanged(object sender, System.EventArgs args)
        {
            lock (this.combatLogLockObject)
            {
                combatLogChanged = true;
            }
        }

        /// <summary>
        /// Test and clear happen together inside the lock, so an event that sets the flag after the
        /// clear is kept for the next frame rather than lost.
        /// </summary>
        private bool HasCombatLogChanged()
        {
            lock (this.combatLogLockObject)
            {
                if (combatLogChanged)
                {
                    combatLogChanged = false;
                    return true;
                }
            }

            return false;
        }
    }
}
