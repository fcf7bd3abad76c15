#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Storage;
#endregion

namespace Run
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display
    /// whatever visuals you like for a checkbox, numeric slider, etc.
    /// </summary>
    internal class MenuEntry
    {
        #region Fields

        string text;
        /// <summary>
        /// Once updated, this stays between 1 (deselected) and 1.2 (selected).
        /// </summary>
        float selectionFade;

        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        #endregion

        #region Events


        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;


        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // Raising only with subscribers avoids a NullReferenceException when no handler is
            // attached.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }


        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected,
                                                      GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            // At 60 frames a second fadeSpeed is about 0.067, so moving from 1 to 1.2 takes about
            // three frames. A deselected entry settles at 1, not 0.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1.2f);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 1f);
        }


        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position,
                                 bool isSelected, GameTime gameTime)
        {
            // Draw the selected entry in red, otherwise white.
            Color color = isSelected ? Color.Red : Color.White;

            // Modify the alpha to fade text out during transitions.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;

            // The outline colour is black scaled by the screen's transition alpha, and the fill
            // carries the same alpha.
            DrawStrokedFont(spriteBatch, GameContent.Font3, text, position, true, (Color.Black * (screen.TransitionAlpha / 255f)), color, 1);
        }


        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // Height and width are measured with the font used to draw.
            return GameContent.Font3.LineSpacing;
        }


        /// <summary>
        /// Queries how wide the entry is, used for centering on the screen.
        /// </summary>
        public virtual int GetWidth(MenuScreen screen)
        {
            return (int)GameContent.Font3.MeasureString(text).X;
        }
        /// <summary>
        /// Draws a one-pixel outline by stamping the text in bcol at the four diagonal offsets and
        /// then the text in fcol on top. The fill must come last or the outline would cover it.
        /// When centered, the origin is half the measured size, so pos marks the text's middle.
        /// </summary>
        private void DrawStrokedFont(SpriteBatch sb, SpriteFont sf, string text, Vector2 pos, bool centered, Color bcol, Color fcol, float scale)
        {
            sb.DrawString(sf, text, pos + new Vector2(-1, -1), bcol, 0, centered ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos + new Vector2(1, -1), bcol, 0, centered ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos + new Vector2(-1, 1), bcol, 0, centered ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos + new Vector2(1, 1), bcol, 0, centered ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);

            sb.DrawString(sf, text, pos, fcol, 0, centered ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);
        }
        #endregion
    }
}
