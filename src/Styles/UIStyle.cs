/*
 * Sets up the program's user interface style on top of NuclearWinter's style by filling in its
 * numeric parameters, fonts and textures. The constructor stores the game, points its content
 * manager at the Content directory and sets colors, corner sizes and paddings, which need no
 * loaded assets. LoadContent must be called afterwards: it loads every font and texture through
 * that same content manager, so asset names resolve relative to the root set in the constructor.
 * Sizes set in the constructor are meant to fit the frame textures loaded later.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StoCombatLogHUD.Styles
{
    /// <summary>
    /// A user interface style based on Nuclear Winter's Style.
    /// </summary>
    public class UIStyle : NuclearWinter.UI.Style
    {
        /// <summary>
        /// The directory where game content is located.
        /// </summary>
        private const string ContentDirectory = "Content";

        /// <summary>
        /// The game this style is used for.
        /// </summary>
        public Game Game { get; private set; }

        /// <summary>
        /// Initializes a new instance of the UIStyle class.
        /// </summary>
        public UIStyle(Game game)
        {
            Game = game;
            // This must happen before LoadContent, because every asset name passed to
            // Game.Content.Load there, such as Fonts/SmallFont, is resolved relative to this root
            // directory.
            Game.Content.RootDirectory = ContentDirectory;
            // Called from the constructor so the numeric style values are in place as soon as the
            // style exists, even before any texture or font is loaded.
            SetStyleParameters();
        }

        /// <summary>
        /// Loads the components used by this UI style.
        /// </summary>
        public void LoadContent()
        {
            // Each slot loads the next smaller font asset: ExtraLargeFont uses LargeFont and
            // LargeFont uses MediumFont, while the medium, paragraph and small slots all share the
            // SmallFont asset.
            ExtraLargeFont = new NuclearWinter.UI.UIFont(Game.Content.Load<SpriteFont>("Fonts/LargeFont"));
            LargeFont = new NuclearWinter.UI.UIFont(Game.Content.Load<SpriteFont>("Fonts/MediumFont"));
            MediumFont = new NuclearWinter.UI.UIFont(Game.Content.Load<SpriteFont>("Fonts/SmallFont"));
            ParagraphFont = new NuclearWinter.UI.UIFont(Game.Content.Load<SpriteFont>("Fonts/SmallFont"));
            SmallFont = new NuclearWinter.UI.UIFont(Game.Content.Load<SpriteFont>("Fonts/SmallFont"));

            TextAreaFrame = Game.Content.Load<Texture2D>("Sprites/ListFrame");
            TextAreaGutterFrame = Game.Content.Load<Texture2D>("Sprites/TextAreaGutterFrame");
            ButtonFrame = Game.Content.Load<Texture2D>("Sprites/ButtonFrame");
            ButtonDownFrame = Game.Content.Load<Texture2D>("Sprites/ButtonFrameDown");
            ButtonHoverOverlay = Game.Content.Load<Texture2D>("Sprites/ButtonHover");
            // The focus overlay reuses the same ButtonFrame texture that is loaded as the normal
            // button frame.
            ButtonFocusOverlay = Game.Content.Load<Texture2D>("Sprites/ButtonFrame");
            ButtonDownOverlay = Game.Content.Load<Texture2D>("Sprites/ButtonPress");
            ListViewStyle.ListViewFrame = Game.Content.Load<Texture2D>("Sprites/Transparent");
            ListViewStyle.CellFrame = Game.Content.Load<Texture2D>("Sprites/ListRowFrame");
            ListViewStyle.SelectedCellFrame = Game.Content.Load<Texture2D>("Sprites/ListRowFrameSelected");
            ListViewStyle.CellFocusOverlay = Game.Content.Load<Texture2D>("Sprites/ListRowFrameFocused");
            ListViewStyle.CellHoverOverlay = Game.Content.Load<Texture2D>("Sprites/ListRowFrameHover");
            ListViewStyle.ColumnHeaderFrame = Game.Content.Load<Texture2D>("Sprites/ListColumnHeaderFrame");
            ListRowInsertMarker = Game.Content.Load<Texture2D>("Sprites/ListRowInsertMarker");
            VerticalScrollbar = Game.Content.Load<Texture2D>("Sprites/VerticalScrollbar");

            Panel = Game.Content.Load<Texture2D>("Sprites/Panel03");
            PopupFrame = Game.Content.Load<Texture2D>("Sprites/PopupFrame");
            TooltipFrame = Game.Content.Load<Texture2D>("Sprites/TooltipFrame");
        }

        /// <summary>
        /// Sets the style parameters, e.g. colors, corner sizes and paddings.
        /// </summary>
        private void SetStyleParameters()
        {
            DefaultTextColor = Color.Black;
            DefaultButtonHeight = 45;
            ButtonCornerSize = 20;
            ButtonVerticalPadding = 10;
            ButtonHorizontalPadding = 15;
            // The value is copied when this line runs, so a later change to ButtonCornerSize does
            // not carry over to radio buttons.
            RadioButtonCornerSize = ButtonCornerSize;
            RadioButtonFrameOffset = 7;
            EditBoxCornerSize = 20;
            PanelCornerSize = 15;
            // The tooltip padding is a Box built from the single value 5.
            TooltipPadding = new NuclearWinter.UI.Box(5);

            ListViewStyle.ListViewFrameCornerSize = 10;
            ListViewStyle.CellCornerSize = 10;
            NotebookStyle.TabCornerSize = 15;
            ListViewStyle.ListViewFrameCornerSize = 10;
            ListViewStyle.CellCornerSize = 10;
            PopupFrameCornerSize = 30;
            VerticalScrollbarCornerSize = 5;
            ProgressBarFrameCornerSize = 15;
            ProgressBarCornerSize = 15;

            TextAreaFrameCornerSize = 15;
            TextAreaGutterCornerSize = 15;
        }
    }
}
