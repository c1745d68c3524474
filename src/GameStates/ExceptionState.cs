/*
 * Builds an error screen at construction time: a dark red title above a read-only text area that
 * holds the given exception text, both inside a vertical group in a panel. Start puts that panel
 * on the main screen, and each Update advances it and lays it out again.
 */
using NuclearWinter.GameFlow;
using NuclearWinter.UI;
using StoCombatLogHUD.Toolkit.ExtensionMethods;

namespace StoCombatLogHUD.GameStates
{
    public class ExceptionState : GameStateFadeTransition<Main>
    {
        public ExceptionState(Main game, string exception) : base(game)
        {
            var title = new Label(Game.MainScreen, "Ooops, an error occured!\nSorry for the inconvenience...", Anchor.Start)
                {
                    Font = Game.UIStyle.ExtraLargeFont, 
                    Color = Microsoft.Xna.Framework.Color.DarkRed
                };

            // The text is loaded through ReplaceContent after the area is created, not through an
            // initializer.
            var exceptionText = new TextArea(game.MainScreen)
                {
                    Font = Game.UIStyle.MediumFont, 
                    IsReadOnly = true
                }.Perform(textArea => textArea.ReplaceContent(exception));   
            
            DisplayPanel = new Panel(Game.MainScreen, Game.UIStyle.Panel, Game.UIStyle.PanelCornerSize).Perform(mainPanel =>
            {
                mainPanel.AddChild(new BoxGroup(Game.MainScreen, Orientation.Vertical, 0, Anchor.Center)
                {
                    AnchoredRect = AnchoredRect.CreateFull(5)
                }.Perform(group =>
                {
                    // Both widgets are the main screen width minus 40 wide. The title is 120 high
                    // and shifted up 20; the text area below it is 320 high.
                    group.AddChild(title.Perform(widget => widget.AnchoredRect = AnchoredRect.CreateTopLeftAnchored(0, -20, Game.MainScreen.Width - 40, 120)));
                    group.AddChild(exceptionText.Perform(widget => widget.AnchoredRect = AnchoredRect.CreateTopLeftAnchored(
                                                                    0,
                                                                    0,
                                                                    Game.MainScreen.Width - 40,
                                                                    320)));
                }));
            });
        }

        private Panel DisplayPanel { get; set; }

        public override void Start()
        {
            // The panel becomes the screen content before the base transition starts.
            Game.SetMainScreenContent(DisplayPanel);
            base.Start();
        }

        public override void Update(float elapsedTime)
        {
            DisplayPanel.Update(elapsedTime);
            // Layout runs after Update every frame and reuses the panel's own current LayoutRect
            // as its bounds.
            DisplayPanel.DoLayout(DisplayPanel.LayoutRect);
        }

        public override void Draw()
        {
        }
    }
}
