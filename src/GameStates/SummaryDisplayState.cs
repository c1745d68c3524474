/*
 * Shows per-player combat log statistics as a list sorted by damage per second, with begin, end
 * and tracked-time labels and buttons to open, import, export, copy, clear and exit. The
 * constructor builds and lays out the whole widget tree once. Start puts it on the main screen and
 * subscribes to the game's CombatLogChanged event, and Stop unsubscribes. The event handler only
 * sets a dirty flag under a lock, and Update consumes that flag so the list is rebuilt once per
 * change. Button handlers that reload or reset statistics set the same flag so the next Update
 * refreshes the view.
 */
using System;
using System.Globalization;
using System.Linq;
using StoCombatLogHUD.Toolkit;
using StoCombatLogHUD.Toolkit.ExtensionMethods;
using Microsoft.Xna.Framework;
using NuclearWinter.GameFlow;
using NuclearWinter.UI;

namespace StoCombatLogHUD.GameStates
{
  public class SummaryDisplayState : GameStateFadeTransition<Main>
  {
    /// <summary>
    /// Guards combatLogChanged, so the event handler and Update can touch the flag from different
    /// threads without losing a change.
    /// </summary>
    private readonly object combatLogLockObject = new object();
    /// <summary>
    /// Dirty flag set by Start and OnCombatLogChanged and cleared only by HasCombatLogChanged;
    /// while it is true the next Update rebuilds the list.
    /// </summary>
    private bool combatLogChanged;
    private ListView SummaryStatistics { get; set; }
    private Panel DisplayPanel { get; set; }
    private Label StartTimeStampLabel { get; set; }
    private Label EndTimeStampLabel { get; set; }
    private Label TrackedTimeLabel { get; set; }
    private Label ErrorLabel { get; set; }

    public SummaryDisplayState(Main game)
      : base(game)
    {
      // The width is taken from the screen width minus 50 once, at construction. Selecting a row
      // passes the row's Tag, the player key, on to OnPlayerSelected.
      this.SummaryStatistics = new ListView(this.Game.MainScreen)
      {
        SelectHandler = this.OnPlayerSelected,
        AnchoredRect = AnchoredRect.CreateTopLeftAnchored(0, 0, this.Game.MainScreen.Width - 50, 300)
      }.Perform(listView =>
      {
        listView.Columns.AddRange(new[]
        {
          new ListViewColumn(listView, "Player", 300).Perform(column => column.Label.Font = this.Game.UIStyle.LargeFont),
          new ListViewColumn(listView, "Total Damage", 150).Perform(column => column.Label.Font = this.Game.UIStyle.LargeFont),
          new ListViewColumn(listView, "DPS", 110).Perform(column => column.Label.Font = this.Game.UIStyle.LargeFont),
        });
      });

      this.StartTimeStampLabel = new Label(this.Game.MainScreen, "") { Font = this.Game.UIStyle.SmallFont, Color = Color.WhiteSmoke };
      this.EndTimeStampLabel = new Label(this.Game.MainScreen, "") { Font = this.Game.UIStyle.SmallFont, Color = Color.WhiteSmoke };
      this.TrackedTimeLabel = new Label(this.Game.MainScreen, "") { Font = this.Game.UIStyle.SmallFont, Color = Color.WhiteSmoke };
      // A default DateTime has zero ticks, so both labels start as "-" until statistics are
      // loaded.
      this.SetLabel(this.StartTimeStampLabel, new DateTime());
      this.SetLabel(this.EndTimeStampLabel, new DateTime());
      // Static overload for TimeSpan; a zero span also shows "-".
      SetLabel(this.TrackedTimeLabel, new TimeSpan());

      var openLiveLogFileButton = new Button(this.Game.MainScreen, "Open Live CombatLog")
      {
        Font = this.Game.UIStyle.MediumFont,
        TooltipText = "Opens the live combatlog file set in the configuration file",
        ClickHandler = (button) => this.OnOpenLiveLogFileClicked()
      };

      var loadLogFileButton = new Button(this.Game.MainScreen, "Import from Combatlog")
      {
        Font = this.Game.UIStyle.MediumFont,
        TooltipText = "Imports statistics from a specified combatlog",
        ClickHandler = (button) => this.OnImportFromCombatlogClicked()
      };

      var saveLogFileButton = new Button(this.Game.MainScreen, "Export to Combatlog")
      {
        Font = this.Game.UIStyle.MediumFont,
        TooltipText = "Exports statistics to a specified combatlog",
        ClickHandler = (button) => this.OnExportToCombatLogClicked()
      };

      var copyToClipboardButton = new Button(this.Game.MainScreen, "Copy to Clipboard")
      {
        Font = this.Game.UIStyle.MediumFont,
        TooltipText = "Copies the summary to the clipboard",
        ClickHandler = (button) => this.OnCopyToClipboardClicked()
      };

      var clearDisplayButton = new Button(this.Game.MainScreen,
        "Clear Display")
      {
        Font = this.Game.UIStyle.MediumFont,
        TooltipText = "Clears the displayed data and resets the DPS counter",
        ClickHandler = (button) => this.OnClearDisplayClicked()
      };

      var clearLogFileButton = new Button(this.Game.MainScreen, "Clear LogFile")
      {
        Font = this.Game.UIStyle.MediumFont,
        TooltipText = "Clears the whole combatlog.log file",
        ClickHandler = (button) => this.OnClearLogfileClicked()
      };

      var exitButton = new Button(this.Game.MainScreen, "Exit")
      {
        Font = this.Game.UIStyle.LargeFont,
        ClickHandler = (button) => this.OnExitClicked()
      };

      // Stays empty until Update finds no statistics, and is cleared again once statistics exist.
      this.ErrorLabel = new Label(this.Game.MainScreen, string.Empty, Anchor.Start, Color.DarkRed)
      {
        Font = this.Game.UIStyle.ExtraLargeFont,
        AnchoredRect = AnchoredRect.CreateTopLeftAnchored(50, 100, 500, 100)
      };

      // Panel layout: the error label, then a vertical group holding the list, three rows of
      // buttons and a row of framed panels for the three time labels.
      this.DisplayPanel = new Panel(
              this.Game.MainScreen,
              this.Game.UIStyle.Panel,
              this.Game.UIStyle.PanelCornerSize)
        .Perform(mainPanel =>
        {
          mainPanel.AddChild(this.ErrorLabel);

          mainPanel.AddChild(new BoxGroup(this.Game.MainScreen, Orientation.Vertical, 10, Anchor.Center)
          {
            AnchoredRect = AnchoredRect.CreateFull(5)
          }.Perform(mainGroup =>
          {
            mainGroup.AddChild(this.SummaryStatistics);
            mainGroup.AddChild(new BoxGroup(this.Game.MainScreen, Orientation.Horizontal, 0, Anchor.Center).Perform(group =>
            {
              group.AddChild(openLiveLogFileButton.Perform(button => button.AnchoredRect = AnchoredRect.CreateTopLeftAnchored(10, 0, 220, this.Game.UIStyle.DefaultButtonHeight)));
              group.AddChild(copyToClipboardButton.Perform(button => button.AnchoredRect = AnchoredRect.CreateTopLeftAnchored(10, 0, 220, this.Game.UIStyle.DefaultButtonHeight)));
            }));
            mainGroup.AddChild(new BoxGroup(this.Game.MainScreen, Orientation.Horizontal, 0, Anchor.Center).Perform(group =>
            {
              group.AddChild(loadLogFileButton.Perform(button => button.AnchoredRect = AnchoredRect.CreateTopLeftAnchored(10, 0, 220, this.Game.UIStyle.DefaultButtonHeight)));
              group.AddChild(clearDisplayButton.Perform(button => button.AnchoredRect = AnchoredRect.CreateTopLeftAnchored(10, 0, 220, this.Game.UIStyle.DefaultButtonHeight)));
            }));
            mainGroup.AddChild(new BoxGroup(this.Game.MainScreen, Orientation.Horizontal, 0, Anchor.Center).Perform(group =>
            {
              group.AddChild(saveLogFileButton.Perform(button => button.AnchoredRect = AnchoredRect.CreateTopLeftAnchored(10, 0, 220, this.Game.UIStyle.DefaultButtonHeight)));
              group.AddChild(clearLogFileButton.Perform(button => button.AnchoredRect = AnchoredRect.CreateTopLeftAnchored(10, 0, 220, this.Game.UIStyle.DefaultButtonHeight)));
              group.AddChild(exitButton.Perform(button => button.AnchoredRect = AnchoredRect.CreateBottomLeftAnchored(20, -6, 110, 80)));
            }));
            mainGroup.AddChild(new BoxGroup(this.Game.MainScreen, Orientation.Horizontal, 0, Anchor.Start).Perform(group =>
            {
              group.AddChild(new Panel(this.Game.MainScreen, game.UIStyle.PopupFrame, 10)
              {
                AnchoredRect = AnchoredRect.CreateBottomLeftAnchored(0, -45, 220, 40)
              }.Perform(panel => panel.AddChild(this.StartTimeStampLabel)));
              group.AddChild(new Panel(this.Game.MainScreen, game.UIStyle.PopupFrame, 10)
              {
                AnchoredRect = AnchoredRect.CreateBottomLeftAnchored(0, -45, 220, 40)
              }.Perform(panel => panel.AddChild(this.EndTimeStampLabel)));
              group.AddChild(new Panel(this.Game.MainScreen, game.UIStyle.PopupFrame, 10)
              {
                AnchoredRect = AnchoredRect.CreateBottomLeftAnchored(0, -45, 180, 40)
              }.Perform(panel => panel.AddChild(this.TrackedTimeLabel)));
            }));
          }));
        });

      // Initial layout so every child has a valid rectangle before the first Update runs.
      this.DisplayPanel.DoLayout(this.DisplayPanel.LayoutRect);
    }

    public override void Update(float elapsedTime)
    {
      // Null statistics means the log could not be opened. Rows are cleared and the error is shown
      // on every frame until a log opens.
      if (this.Game.CombatLogStatistics == null)
      {
        this.SummaryStatistics.Rows.Clear();
        this.ErrorLabel.Text = "Combatlog file could not be opened.";
      }
      else
      {
        this.ErrorLabel.Text = string.Empty;

        // The check also resets the flag, so several change events between frames cause a single
        // rebuild.
        if (this.HasCombatLogChanged())
        {
          this.UpdateStatisticsDisplay();
        }
      }

      this.DisplayPanel.Update(elapsedTime);
      // Layout is redone on every frame because label text and rows may have changed during this
      // Update.
      this.DisplayPanel.DoLayout(this.DisplayPanel.LayoutRect);
    }

    private void UpdateStatisticsDisplay()
    {
      this.SetLabel(this.StartTimeStampLabel, this.Game.CombatLogStatistics.StartTimeStamp);
      this.SetLabel(this.EndTimeStampLabel, this.Game.CombatLogStatistics.EndTimeStamp);
      // Tracked time is End minus Start; for example, a start of 10:00:00 and an end of 10:05:30
      // show "Tracked: 00:05:30". The hh format prints only the hours part of the span, without
      // days.
      SetLabel(this.TrackedTimeLabel, this.Game.CombatLogStatistics.EndTimeStamp - this.Game.CombatLogStatistics.StartTimeStamp);

      // Players are ordered by DPS over all combat flags, highest first, and each row shows the
      // total damage and the DPS for that same flag.
      var sortedStatistics = this.Game.CombatLogStatistics.Statistics.OrderByDescending(pair => pair.Value.TotalDamage[Parsing.CombatLogEntry.CombatFlags.Any].ValuePerSecond);
      this.SummaryStatistics.Rows.Clear();
      foreach (var pair in sortedStatistics)
      {
        // The player key is both the first cell's text and the row Tag that OnPlayerSelected
        // reads.
        this.SummaryStatistics.Rows.Add(
           new ListViewRow(
              new ListViewCell[]
              {
                new ListViewTextCell(this.SummaryStatistics, pair.Key),
                new ListViewTextCell(this.SummaryStatistics, GameHelpers.StatisticsValueToString(pair.Value.TotalDamage[Parsing.CombatLogEntry.CombatFlags.Any].TotalValue)),
                new ListViewTextCell(this.SummaryStatistics, GameHelpers.StatisticsValueToString(pair.Value.TotalDamage[Parsing.CombatLogEntry.CombatFlags.Any].ValuePerSecond))
              }, pair.Key));
      }
    }

    public override void Draw()
    {
    }

    public override void Start()
    {
      // The flag is set to true after subscribing, so the first Update fills the list even if no
      // change event arrives.
      this.Game.SetMainScreenContent(this.DisplayPanel);
      this.Game.CombatLogChanged += this.OnCombatLogChanged;
      this.combatLogChanged = true;

      base.Start();
    }

    public override void Stop()
    {
      // After unsubscribing, changes to the log no longer set this state's flag.
      this.Game.CombatLogChanged -= this.OnCombatLogChanged;

      base.Stop();
    }

    private void OnPlayerSelected(ListView listView)
    {
      // The Tag holds the player key string set in UpdateStatisticsDisplay; "as string" gives null
      // for any other Tag.
      this.Game.GameStateManager.DisplayDetails(listView.SelectedRow.Tag as string);
    }

    private void OnOpenLiveLogFileClicked()
    {
      // The current log is closed before the configured path is opened. If the open leaves the
      // statistics null, Update shows the error text.
      this.Game.CloseCombatlog();
      this.Game.InitializeCombatlog(this.Game.Configuration.CombatLogPath);
      this.OnCombatLogChanged(this, EventArgs.Empty);
    }

    private void OnImportFromCombatlogClicked()
    {
      // Passing false shows an open dialog; a null result means the user cancelled, and the
      // current log stays open.
      var fileName = GetFileNameFromUserInput(false);
      if (fileName == null)
      {
        return;
      }

      this.Game.CloseCombatlog();
      this.Game.InitializeCombatlog(fileName);
      this.OnCombatLogChanged(this, EventArgs.Empty);
    }

    private void OnExportToCombatLogClicked()
    {
      // Without loaded statistics there is nothing to export, so no dialog is shown.
      if (this.Game.CombatLogStatistics == null)
      {
        return;
      }

      var fileName = GetFileNameFromUserInput(true);
      if (fileName == null)
      {
        return;
      }

      this.Game.CombatLogStatistics.ExportToCombatLog(fileName);
    }

    private void OnCopyToClipboardClicked()
    {
      if (this.Game.CombatLogStatistics == null)
      {
        return;
      }

      // Same DPS-descending order as the list, so the copied text matches the display.
      var sortedStatistics = this.Game.CombatLogStatistics.Statistics.OrderByDescending(pair => pair.Value.TotalDamage[Parsing.CombatLogEntry.CombatFlags.Any].ValuePerSecond);
      var summary = string.Empty;
      foreach (var pair in sortedStatistics)
      {
        if (summary.Length > 0)
        {
          summary += ", ";
        }

        // Only the text after the last '@' in the key is used, so "X@Y" becomes "Y" and a key
        // without '@' is used whole. Entries are joined as "name: <dps>dps <hps>hps, name: ...".
        summary += $"{pair.Key.Split('@').Last()}: {GameHelpers.StatisticsValueToString(pair.Value.TotalDamage[Parsing.CombatLogEntry.CombatFlags.Any].ValuePerSecond)}dps {GameHelpers.StatisticsValueToString(pair.Value.TotalHealing[Parsing.CombatLogEntry.CombatFlags.Any].ValuePerSecond)}hps";
      }

      // With no players the clipboard is left untouched; Clipboard.SetText also rejects an empty
      // string.
      if (summary.Length == 0)
      {
        return;
      }

      // Windows Forms clipboard calls require the calling thread to be in a single-threaded
      // apartment.
      System.Windows.Forms.Clipboard.SetText(summary);
    }

    private void OnClearDisplayClicked()
    {
      if (this.Game.CombatLogStatistics == null)
      {
        return;
      }

      // The reset runs inside the game's exception-handling wrapper. The flag is raised afterwards
      // either way, so the display is refreshed from whatever state remains.
      this.Game.RunInExceptionHandlingContext(() => this.Game.CombatLogStatistics.ResetStatistics());
      this.OnCombatLogChanged(this, EventArgs.Empty);
    }

    private void OnClearLogfileClicked()
    {
      if (this.Game.CombatLogStatistics == null)
      {
        return;
      }

      this.Game.RunInExceptionHandlingContext(() =>
      {
        // The path is read before CloseCombatlog because it comes from the statistics object that
        // the close tears down.
        var filePath = this.Game.CombatLogStatistics.CombatLogParser.LogFilePath;
        this.Game.CloseCombatlog();
        // The file is emptied while it is closed, then reopened at the same path so live tracking
        // continues from an empty log.
        GameHelpers.ClearFileContents(filePath, 20);
        this.Game.InitializeCombatlog(filePath);
      });

      this.OnCombatLogChanged(this, EventArgs.Empty);
    }

    private void OnExitClicked()
    {
      this.Game.Exit();
    }

    /// <summary>
    /// The label prefix is chosen by reference comparison with the two timestamp labels; any other
    /// label gets an empty prefix. A zero-tick DateTime prints "-", and other values use the
    /// invariant culture format, so the text does not change with the system locale.
    /// </summary>
    private void SetLabel(Label label, DateTime dateTime)
    {
      string text = string.Empty;

      if (label == this.StartTimeStampLabel)
      {
        text = "Begin";
      }

      if (label == this.EndTimeStampLabel)
      {
        text = "End";
      }

      label.Text = $"{text}: {(dateTime.Ticks == 0 ? "-" : dateTime.ToString(CultureInfo.InvariantCulture))}";
    }

    private static void SetLabel(Label label, TimeSpan timeSpan)
    {
      label.Text = $"Tracked: {(timeSpan.Ticks == 0 ? "-" : timeSpan.ToString(@"hh\:mm\:ss"))}";
    }

    /// <summary>
    /// Returns the chosen path, or null if the dialog is closed with anything other than OK.
    /// Passing true shows a save dialog, and false shows an open dialog.
    /// </summary>
    private static string GetFileNameFromUserInput(bool isSaveOperation)
    {
      // The dialog is modal and blocks the game loop until it closes, and is disposed after.
      using (System.Windows.Forms.FileDialog fileDialog = isSaveOperation ? (System.Windows.Forms.FileDialog)new System.Windows.Forms.SaveFileDialog() : new System.Windows.Forms.OpenFileDialog())
      {
        fileDialog.DefaultExt = ".log";
        fileDialog.FilterIndex = 0;
        fileDialog.Filter = "Log Files (*.log)|*.log";

        // The modal call returns only once the dialog has closed.
        var result = fileDialog.ShowDialog();
        return result == System.Windows.Forms.DialogResult.OK ? fileDialog.FileName : null;
      }
    }

    /// <summary>
    /// Raised by the game's event and also called directly by the button handlers. It only sets the
    /// flag, and the rebuild happens in Update.
    /// </summary>
    private void OnCombatLogChanged(object sender, EventArgs args)
    {
      lock (this.combatLogLockObject)
      {
        this.combatLogChanged = true;
      }
    }

    /// <summary>
    /// Reading and resetting the flag under one lock keeps a change that arrives between the two
    /// steps from being lost.
    /// </summary>
    private bool HasCombatLogChanged()
    {
      lock (this.combatLogLockObject)
      {
        if (this.combatLogChanged)
        {
          this.combatLogChanged = false;
          return true;
        }
      }

      return false;
    }
  }
}
