/*
 * Loads every texture, font, model and animation the game uses into static fields, builds five
 * track themes from numbered folders with their own floating-object settings, and then creates the
 * four players. LoadContent must run before any screen draws, because MenuScreen reads
 * GameContent.runTitle when it draws. Theme and Moveable are plain data holders. BaseTile keeps a
 * fixed course position and shifts its draw depth by the course scroll on each Update. MenuScreen
 * is the shared base for menus: it wraps the selection, passes a chosen item to its MenuEntry, and
 * slides the entries and the title during screen transitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Run.Audio;
using CustomAvatarAnimation;

namespace Run
{
    /// <summary>
    /// Global asset store shared by all code; every field stays null until LoadContent fills it, so
    /// anything drawing before that call would read null assets.
    /// </summary>
    public static class GameContent
    {
        public static Texture2D Sky;
        public static Texture2D Sun;
        public static Texture2D Go321;
        public static Texture2D CourseBorder;
        public static Texture2D Padlock;

        public static CustomAvatarAnimationData runAnim;

        public static Texture2D textureGrass;
        public static Texture2D textureRamp;
        public static Texture2D textureBoost;
        public static Texture2D textureDirt;
        public static Texture2D textureIce;
        public static Texture2D textureReverse;
        public static Texture2D textureMud;

        public static Texture2D trophyGold;
        public static Texture2D trophySilver;
        public static Texture2D trophyBronze;
        public static Texture2D trophyGoldS;
        public static Texture2D trophySilverS;
        public static Texture2D trophyBronzeS;
        public static Texture2D noTrophy;

        /// <summary>
        /// Five textures where index 0 holds "goal" and indices 1 to 4 hold the ranked place images
        /// "1st" to "4th", so a place number can index the array directly.
        /// </summary>
        public static Texture2D[] finishPositions;

        public static Texture2D textureShadow;
        public static Texture2D tileShadow;

        public static Model pcDude;
        public static Model finishLine;

        public static SpriteFont Font1;
        public static SpriteFont Font2;
        public static SpriteFont Font3;
        public static SpriteFont ControllerFont;

        public static Texture2D runTitle;

        /// <summary>
        /// Each LoadContent call builds a new list; the index of a theme in this list equals the
        /// folder number under "themes/" that it was loaded from.
        /// </summary>
        public static List<Theme> gameThemes;

        public static Texture2D lobbyCourseSelectBG;
        public static Texture2D lobbyScoresBG;
        public static Texture2D lobbyBestTimesBG;
        public static Texture2D lobbyBestTimesType;
        public static Texture2D lobbyLevelSelectType;
        public static Texture2D lobbyScoresType;

        public static Texture2D titleCoverArt;
        public static Texture2D titleContents;

        public static Texture2D menuStartGame;
        public static Texture2D menuExit;
        public static Texture2D menuOtherGames;
        public static Texture2D menuHowToPlay;
        public static Texture2D menuUnlock;

        public static Texture2D lobbyPrompt1;
        public static Texture2D lobbyPrompt2;

        /// <summary>
        /// ContentManager.Load caches each asset by name, so repeated loads through the same
        /// manager return the same objects; a missing asset makes Load throw, which stops loading
        /// partway with only the earlier fields set.
        /// </summary>
        public static void LoadContent(ContentManager content, GraphicsDevice graphicsDevice)
        {
            //theme
            gameThemes = new List<Theme>();

            // Builds themes 0 to 4 from folders "themes/0" to "themes/4", each holding the same
            // thirteen asset names; adding a theme means raising the bound and adding a matching
            // case below.
            for (int i=0;i<5;i++)
            {
                Theme loadingTheme = new Theme(); 
                
                loadingTheme.TileTop = content.Load<Texture2D>("themes/"+(i)+"/top");
                loadingTheme.TileRamp = content.Load<Texture2D>("themes/"+(i)+"/ramp");
                loadingTheme.TileBoost = content.Load<Texture2D>("themes/"+(i)+"/boost");
                loadingTheme.TileSides = content.Load<Texture2D>("themes/"+(i)+"/side");
                loadingTheme.TileIce = content.Load<Texture2D>("themes/"+(i)+"/ice");
                loadingTheme.TileReverse = content.Load<Texture2D>("themes/"+(i)+"/reverse");
                loadingTheme.TileMud = content.Load<Texture2D>("themes/" + (i) + "/mud");
                loadingTheme.Background = content.Load<Texture2D>("themes/"+(i)+"/sky");
                loadingTheme.Horizon = content.Load<Texture2D>("themes/"+(i)+"/bg");
                loadingTheme.Background2 = content.Load<Texture2D>("themes/"+(i)+"/sky2");
                loadingTheme.Horizon2 = content.Load<Texture2D>("themes/"+(i)+"/bg2");
                loadingTheme.Moveable = content.Load<Texture2D>("themes/" + (i) + "/moveable");
                loadingTheme.Platform = content.Load<Texture2D>("themes/" + (i) + "/platform");

                // Moveable settings are set per theme. Each Rectangle is (x, y, width, height), so
                // a rectangle at (-300, 0, 10, 400) is a 10-wide strip from x -300 to -290.
                switch (i)
                {
                    // Themes 0 and 1 get identical values: five moveables, a negative X pair and a
                    // zero Y pair, spawning across x 0 to 1280 and y 0 to 200, with a kill strip
                    // at x -300.
                    case 0:
                        loadingTheme.MoveableXSpeedClamp = new Vector2(-0.1f,-1);
                        loadingTheme.MoveableYSpeedClamp = new Vector2(0, 0);
                        loadingTheme.MoveableSpawnRect = new Rectangle(0, 0, 1280, 200);
                        loadingTheme.MoveableRespawnRect = new Rectangle(1280, 0, 1281, 300);
                        loadingTheme.MoveableKillRect = new Rectangle(-300, 0, 10, 400);
                        loadingTheme.NumMoveables = 5;
                        break;

                    case 1:
                        loadingTheme.MoveableXSpeedClamp = new Vector2(-0.1f, -1);
                        loadingTheme.MoveableYSpeedClamp = new Vector2(0, 0);
                        loadingTheme.MoveableSpawnRect = new Rectangle(0, 0, 1280, 200);
                        loadingTheme.MoveableRespawnRect = new Rectangle(1280, 0, 1281, 300);
                        loadingTheme.MoveableKillRect = new Rectangle(-300, 0, 10, 400);
                        loadingTheme.NumMoveables = 5;
                        break;

                    // Theme 2 has fifty moveables with a zero X pair and a positive Y pair; the
                    // respawn area is a 10-tall band at y -300, and the kill band at y 400 runs
                    // from x -500 to 1580.
                    case 2:
                        loadingTheme.MoveableXSpeedClamp = new Vector2(0, 0);
                        loadingTheme.MoveableYSpeedClamp = new Vector2(1, 1.5f);
                        loadingTheme.MoveableSpawnRect = new Rectangle(0, -300, 1280, 600);
                        loadingTheme.MoveableRespawnRect = new Rectangle(0, -300, 1280, 10);
                        loadingTheme.MoveableKillRect = new Rectangle(-500, 400, 2080, 20);
                        loadingTheme.NumMoveables = 50;
                        break;

                    // Theme 3 uses the same kill band as theme 2, but its spawn area starts at x
                    // 200 and both of its speed pairs are nonzero, with five moveables.
                    case 3:
                        loadingTheme.MoveableXSpeedClamp = new Vector2(-1.5f, -1.5f);
                        loadingTheme.MoveableYSpeedClamp = new Vector2(1.5f, 1.5f);
                        loadingTheme.MoveableSpawnRect = new Rectangle(200, -300, 1080, 600);
                        loadingTheme.MoveableRespawnRect = new Rectangle(200, -300, 1080, 10);
                        loadingTheme.MoveableKillRect = new Rectangle(-500, 400, 2080, 20);
                        loadingTheme.NumMoveables = 5;
                        break;

                    // Theme 4 has a single moveable with a positive X pair; its spawn area runs
                    // from x -2000 to 280, its respawn area from -2000 to -200, and its kill strip
                    // sits at x 2500.
                    case 4:
                        loadingTheme.MoveableXSpeedClamp = new Vector2(10, 15);
                        loadingTheme.MoveableYSpeedClamp = new Vector2(0, 0);
                        loadingTheme.MoveableSpawnRect = new Rectangle(-2000, 0, 2280, 720);
                        loadingTheme.MoveableRespawnRect = new Rectangle(-2000, 0, 1800, 720);
                        loadingTheme.MoveableKillRect = new Rectangle(2500, 0, 20, 720);
                        loadingTheme.NumMoveables = 1;
                        break;

                    default:
                        break;
                }

                // Adding in loop order keeps list index i equal to the theme folder number.
                gameThemes.Add(loadingTheme);
            }

            trophyGold = content.Load<Texture2D>("trophygoldl");
            trophySilver = content.Load<Texture2D>("trophysilverl");
            trophyBronze = content.Load<Texture2D>("trophybronzel");
            trophyGoldS = content.Load<Texture2D>("trophygolds");
            trophySilverS = content.Load<Texture2D>("trophysilvers");
            trophyBronzeS = content.Load<Texture2D>("trophybronzes");
            noTrophy = content.Load<Texture2D>("notrophy");

            finishPositions = new Texture2D[5];
            finishPositions[0] = content.Load<Texture2D>("goal");
            finishPositions[1] = content.Load<Texture2D>("1st");
            finishPositions[2] = content.Load<Texture2D>("2nd");
            finishPositions[3] = content.Load<Texture2D>("3rd");
            finishPositions[4] = content.Load<Texture2D>("4th");

            textureShadow = content.Load<Texture2D>("shadow");
            tileShadow = content.Load<Texture2D>("tileshadow");

            // Loaded as CustomAvatarAnimationData, so the "run" asset must have been built for
            // that type or Load throws.
            runAnim = content.Load<CustomAvatarAnimationData>("run");

            Sky = content.Load<Texture2D>("sky");
            Sun = content.Load<Texture2D>("sun");

            pcDude = content.Load<Model>("pcdude");
            finishLine = content.Load<Model>("finishline");

            Go321 = content.Load<Texture2D>("321go");

            CourseBorder = content.Load<Texture2D>("courseborder");

            Padlock = content.Load<Texture2D>("padlock");

            Font1 = content.Load<SpriteFont>("runfont1");
            Font2 = content.Load<SpriteFont>("runfont2");
            Font3 = content.Load<SpriteFont>("runfont3");
            ControllerFont = content.Load<SpriteFont>("xboxcontrollerspritefont");

            lobbyPrompt1 = content.Load<Texture2D>("lobbyprompt1");
            lobbyPrompt2 = content.Load<Texture2D>("lobbyprompt2");

            runTitle = content.Load<Texture2D>("runtitle");
            lobbyCourseSelectBG = content.Load<Texture2D>("courseselectbg");
            lobbyScoresBG = content.Load<Texture2D>("scorebg");
            lobbyBestTimesBG = content.Load<Texture2D>("besttimesbg");
            lobbyBestTimesType = content.Load<Texture2D>("besttimestype");
            lobbyLevelSelectType = content.Load<Texture2D>("levelselecttype");
            lobbyScoresType = content.Load<Texture2D>("scorestype");
            menuExit = content.Load<Texture2D>("exit");
            menuHowToPlay = content.Load<Texture2D>("howtoplay");
            menuOtherGames = content.Load<Texture2D>("othergames");
            menuStartGame = content.Load<Texture2D>("startgame");
            menuUnlock = content.Load<Texture2D>("unlock");
            titleCoverArt = content.Load<Texture2D>("boxart");
            titleContents = content.Load<Texture2D>("contentspage");

            // Players are created last; GameManager.gamePlayers must already have at least four
            // slots, because indices 0 to 3 are assigned directly. Each slot number matches its
            // PlayerIndex, and calling LoadContent again replaces the existing Player objects.
            GameManager.gamePlayers[0] = new Player(0, PlayerIndex.One);
            GameManager.gamePlayers[1] = new Player(1, PlayerIndex.Two);
            GameManager.gamePlayers[2] = new Player(2, PlayerIndex.Three);
            GameManager.gamePlayers[3] = new Player(3, PlayerIndex.Four);
        }
    }

    /// <summary>
    /// Plain container filled entirely by GameContent.LoadContent; the empty constructor leaves
    /// every texture null and every number zero until then.
    /// </summary>
    public class Theme
    {
        public Texture2D Background;
        public Texture2D Horizon;
        public Texture2D TileTop;
        public Texture2D TileSides;
        public Texture2D TileBoost;
        public Texture2D TileIce;
        public Texture2D TileMud;
        public Texture2D TileRamp;
        public Texture2D TileReverse;

        public Texture2D Background2;
        public Texture2D Horizon2;

        public Texture2D Platform;
        public Texture2D Moveable;

        public Vector2 MoveableXSpeedClamp;
        public Vector2 MoveableYSpeedClamp;
        /// <summary>
        /// Areas for first spawning, respawning and removing moveables, set per theme in
        /// LoadContent and given as (x, y, width, height).
        /// </summary>
        public Rectangle MoveableSpawnRect;
        public Rectangle MoveableRespawnRect;
        public Rectangle MoveableKillRect;

        public int NumMoveables;

        public Theme()
        {
        }
    }

    /// <summary>
    /// Per-instance state for one floating object; it has no behaviour of its own.
    /// </summary>
    public class Moveable
    {
        public Vector2 Speed;
        public Vector2 Position;

        public Moveable()
        {
        }
    }

    public abstract class BaseTile
    {

        /// <summary>
        /// The base constructor does not set the model, so it stays null unless a subclass or its
        /// creator assigns it.
        /// </summary>
        public Model tileModel;
        public Vector3 Position;
        public Vector3 DrawPosition;
        public Matrix transformMatrix;

        /// <summary>
        /// Maps the 2D course position onto the ground plane: pos.X becomes world X and pos.Y
        /// becomes world Z, while height is fixed at 5. DrawPosition starts as a copy of Position.
        /// </summary>
        public BaseTile(Vector2 pos)
        {
            Position = new Vector3(pos.X, 5, pos.Y);
            DrawPosition = Position;
        }

        public virtual void Update(GameTime gameTime, float coursePosition)
        {
            // Only Z is offset, so X and height keep their constructor values. For example,
            // Position.Z 40 with coursePosition -10 gives DrawPosition.Z 30.
            DrawPosition.Z =  coursePosition + Position.Z;
        }

        /// <summary>
        /// The base draws nothing; a tile type has to override this to render.
        /// </summary>
        public virtual void Draw(ref Matrix projection, ref Matrix view)
        {
        }

    }

    //=========================================================================
    //=========================================================================
    //=========================================================================

    public class BoostTile : BaseTile
    {

        public BoostTile(Vector2 pos)
            : base(pos)
        {

        }

        /// <summary>
        /// Adds nothing, so a boost tile moves exactly like the base tile.
        /// </summary>
        public override void Update(GameTime gameTime, float coursePosition)
        {
            base.Update(gameTime, coursePosition);
        }
    }


    //=========================================================================
    //=========================================================================
    //=========================================================================

    abstract class MenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Insertion order is both the display order and the index space used by selectedEntry.
        /// </summary>
        List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Public and starts at 0, which is the first entry added by the derived screen.
        /// </summary>
        public int selectedEntry = 0;
        string menuTitle;

        #endregion
        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            // The half-second on and off times set how fast TransitionPosition changes, and Draw
            // uses that value to slide the menu.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        #region Handle Input
        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Selection wraps around: with three entries, moving up from 0 gives 2 and moving
                // down from 2 gives 0.
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            // Filled by whichever of IsMenuSelect or IsMenuCancel is checked, so it names the pad
            // that actually pressed the button.
            PlayerIndex playerIndex;

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Select is checked before cancel, so if both occur in one frame only the select
                // is handled. The list must hold at least one entry here, because the handler
                // indexes it directly.
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }


        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // Indexes with the selectedEntry field; when called from HandleInput, entryIndex
            // carries that same value.
            menuEntries[selectedEntry].OnSelectEntry(playerIndex);
        }


        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            // The default cancel closes this menu; derived screens override it to do something
            // else.
            ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Matches the MenuEntry.Selected event signature, so a cancel can be wired directly as
            // an entry handler.
            OnCancel(e.PlayerIndex);
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Entries are highlighted only while this screen is active, so a covered menu
                // shows no selection.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Entries start centred horizontally, and the list begins at y 300.
            Vector2 position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 300);

            // Squaring eases the slide: at TransitionPosition 0.5 the offset is 0.25, so an entry
            // shifts 64 pixels left while transitioning on, or 128 right while transitioning off.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            // Draw each menu entry in turn.
            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                // The entry's height is added before it is drawn, so the first entry is drawn at
                // 300 plus its own height, not at 300.
                position.Y += menuEntry.GetHeight(this);
                
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, position, isSelected, gameTime);
            }


            Vector2 titleposition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 120);
            // The origin is the texture's centre, so titleposition marks the title's middle; this
            // reads GameContent.runTitle and needs LoadContent to have run.
            Vector2 origin = new Vector2(GameContent.runTitle.Width / 2, GameContent.runTitle.Height / 2);

            // During transitions the title rises by up to 200 pixels, using the same eased offset
            // as the entries.
            titleposition.Y -= transitionOffset * 200;
            spriteBatch.Draw(GameContent.runTitle, titleposition, null, Color.White, 0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);

            spriteBatch.End();
  
        }

        #endregion
    }
}
