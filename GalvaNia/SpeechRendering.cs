/*
 * Shows a text bubble at a world position, opened and closed by conditions read from strings, that
 * can follow a level object or one of the player's splitters. Update decides isActive each frame,
 * either from an area test or from the open and close conditions through IsConditionMet, and calls
 * FollowObject to move the bubble while it is open. Each draw method projects the world position
 * to the screen and draws a tail, a box sized to the text, and the text itself, either with
 * rounded edges in the bubble colour or plain white. hasClosed acts as a latch that stops the
 * condition path from reopening the bubble.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GalvaNia
{
    //-----------------------------------------------------------------------------
    // SpeechRendering Class
    //-----------------------------------------------------------------------------
    public class SpeechRendering
    {
        #region Fields
        /// <summary>
        /// Replaced in the constructor by the result of GetFont.
        /// </summary>
        private SpriteFont font = Fonts.HudFont;
        private Color color = Color.White;

        private SpeechRenderingCondition openCondition;
        private SpeechRenderingCondition closeCondition;

        /// <summary>
        /// Stationary or one of the follow modes; Stationary leaves position at openPosition,
        /// because FollowObject has no case for it.
        /// </summary>
        private SpeechTarget positionType;

        private bool isActive;

        private string text;

        /// <summary>
        /// The bubble is drawn at position, which the MovedPast open test also checks. openPosition
        /// and closePosition are fixed, and in area mode they are opposite corners of the trigger
        /// box.
        /// </summary>
        private Vector2 position;
        private Vector2 openPosition;
        private Vector2 closePosition;

        /// <summary>
        /// Read only by the Follow mode.
        /// </summary>
        private int targetID = -1;

        /// <summary>
        /// Latched true by a MovedPast close or by AtGoal. The condition path never clears it, so
        /// the bubble does not reopen that way.
        /// </summary>
        private bool hasClosed;
        private bool whenInArea;                  // Change speechbubble position when in a certain area

        private Level level;

        private Rectangle rect;
        /// <summary>
        /// Per-draw scratch: rects holds the four edge strips and positions the four corner spots
        /// of the rounded style.
        /// </summary>
        Rectangle[] rects = new Rectangle[4];

        private Texture2D backgroundTexture;
        private Texture2D tailTexture;
        private Texture2D cornerTexture;

        Vector2[] positions = new Vector2[4];

        /// <summary>
        /// Written only by DrawRoundedEdges; DrawSquareCorners uses locals with the same names.
        /// </summary>
        private int width;
        private int height;
        /// <summary>
        /// Thickness in pixels of the edge strips, and the offset of the corner pieces.
        /// </summary>
        private int cornerSize = 5;

        /// <summary>
        /// Raised to 2 if the text contains any line break, however many it has, so three-line text
        /// still counts as 2.
        /// </summary>
        private int numberOfLines = 1;
        #endregion

        #region Properties
        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new speech bubble.
        /// </summary>        
        public SpeechRendering(Level level, string text, Color color, string font, Vector2 position, Vector2 closePosition, string openCondition, string closeCondition, string targetType, int targetID, bool whenInArea)
        {
            this.level = level;
            this.text = text;
            this.font = GetFont(font);

            // Alpha is forced to full regardless of the colour passed in.
            this.color = new Color(color, 1.0f);
            openPosition = position;

            // Drawing starts at openPosition; the follow modes overwrite position later.
            this.position = openPosition;
            this.closePosition = closePosition;

            this.targetID = targetID;

            this.whenInArea = whenInArea;

            backgroundTexture = AssetManager.GetTexture("White");
            tailTexture = AssetManager.GetTexture("SpeechTail");
            cornerTexture = AssetManager.GetTexture("SpeechCorner");

            this.openCondition = GetCondition(openCondition);
            this.closeCondition = GetCondition(closeCondition);

            positionType = GetTargetType(targetType);

            // AtStart bubbles are open from construction; all others wait for Update.
            if (this.openCondition == SpeechRenderingCondition.AtStart)
            {
                isActive = true;
            }

            if (text.Contains("\n"))
            {
                numberOfLines++;
            }
        }

        private SpriteFont GetFont(string font)
        {
            switch (font)
            {
                case "Hud": return Fonts.HudFont;
                case "Small": return Fonts.SmallFont;
                // Unknown names fall back to the HUD font.
                default: return Fonts.HudFont;
            }
        }

        /// <summary>
        /// This function returns the condition that opens or closes the SpeechBubble
        /// </summary>
        /// <param name="condition">The condition as a string</param>
        /// <returns></returns>
        public SpeechRenderingCondition GetCondition(string condition)
        {
            switch (condition)
            {
                case "AtStart":
                    return SpeechRenderingCondition.AtStart;
                case "MovedPast":
                    return SpeechRenderingCondition.MovedPast;
                case "AtGoal":
                    return SpeechRenderingCondition.AtGoal;
                // Unrecognised strings become None. IsConditionMet returns false for None,
                // so that condition never opens or closes the bubble.
                default: return SpeechRenderingCondition.None;
            }
        }

        /// <summary>
        /// This function returns the type of position that the SpeechBubble gets
        /// </summary>
        /// <param name="targetType">The target as a string</param>
        /// <returns></returns>
        public SpeechTarget GetTargetType(string targetType)
        {
            switch (targetType)
            {
                case "Follow":
                    return SpeechTarget.Follow;
                case "FollowBig":
                    return SpeechTarget.FollowBig;
                case "FollowLeft":
                    return SpeechTarget.FollowLeft;
                case "FollowRight":
                    return SpeechTarget.FollowRight;
                // Unmatched strings give Stationary, a bubble that stays where it was placed.
                default: return SpeechTarget.Stationary;
            }
        }
        #endregion

        #region Methods

        #region Update and Draw
        /// <summary>
        /// Updates the object.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game timing values provided by the framework</param>
        public void Update(GameTime gameTime)
        {
            // Area mode works only when both conditions are MovedPast; with any other pair, Update
            // leaves isActive as the constructor set it. hasClosed plays no part here, so the
            // bubble can open and close any number of times.
            if (whenInArea)
            {
                if ((closeCondition == SpeechRenderingCondition.MovedPast) && (openCondition == SpeechRenderingCondition.MovedPast))
                {
                    // openPosition is the top-left and closePosition the bottom-right of the box,
                    // edges included. With open (10, 20) and close (30, 5), a splitter at (15, 12)
                    // shows the bubble but one at (15, 22) does not.
                    if (level.Player.Splitter1.Position2D.X >= openPosition.X &&
                        level.Player.Splitter1.Position2D.X <= closePosition.X &&
                        level.Player.Splitter1.Position2D.Y <= openPosition.Y &&
                        level.Player.Splitter1.Position2D.Y >= closePosition.Y)
                    {
                        isActive = true;
                        FollowObject();
                    }
                    else
                    {
                        isActive = false;
                    }
                }
            }
            else
            {
                if (IsActive)
                {
                    // Follows before the close test, so the bubble tracks its target on the frame
                    // it closes. A bubble FollowObject has switched off skips the test and stays
                    // off.
                    FollowObject();
                    if (isActive && hasClosed == false)
                    {
                        isActive = !IsConditionMet(closeCondition);
                    }
                }
                else
                {
                    // A closed bubble stays closed. Otherwise it opens when its open condition
                    // holds and moves to its target on that same frame.
                    if (hasClosed == false)
                    {
                        isActive = IsConditionMet(openCondition);
                        if (isActive)
                            FollowObject();
                    }
                }
            }
        }

        private void FollowObject()
        {
            // Lifts the bubble 4 world units above its target for single-line text, and 8 for text
            // with a line break.
            int yOffSet = 4 * numberOfLines;
            switch (positionType)
            {
                // Follow tracks the level object numbered targetID.
                case SpeechTarget.Follow:
                    position = level.GetObject(targetID).Position2D;
                    position.Y += yOffSet;
                    break;
                // FollowBig needs the player whole, while FollowLeft and FollowRight need it
                // split; the wrong state switches the bubble off instead of moving it.
                case SpeechTarget.FollowBig:
                    if (level.Player.IsSplit == false)
                    {
                        position = level.Player.Splitter1.Position2D;
                        position.Y += yOffSet;
                    }
                    else
                    {
                        isActive = false;
                    }
                    break;
                case SpeechTarget.FollowLeft:
                    if (level.Player.IsSplit)
                    {
                        position = level.Player.Splitter1.Position2D;
                        position.Y += yOffSet;
                    }
                    else
                    {
                        isActive = false;
                    }
                    break;
                case SpeechTarget.FollowRight:
                    if (level.Player.IsSplit)
                    {
                        position = level.Player.Splitter2.Position2D;
                        position.Y += yOffSet;
                    }
                    else
                    {
                        isActive = false;
                    }
                    break;
            }
        }
        private bool IsConditionMet(SpeechRenderingCondition condition)
        {
            switch (condition)
            {
                // AtStart always holds and never sets hasClosed. As a close condition it shuts the
                // bubble for one frame, after which the open test runs again.
                case SpeechRenderingCondition.AtStart:
                    return true;
                case SpeechRenderingCondition.MovedPast:
                    // The same MovedPast value can serve as both open and close condition, and
                    // isActive chooses which test runs. An open bubble never rechecks its open
                    // point, and a closed one never checks the close point.
                    if (isActive == false && condition == openCondition)
                    {
                        // The open test compares against position, not openPosition; the two are
                        // equal until FollowObject has moved the bubble.
                        if (PositionIsNearPoint(level.Player.Splitter1.Position2D, position))
                        {
                            return true;
                        }
                    }
                    else if (isActive && condition == closeCondition)
                    {
                        if (PositionIsNearPoint(level.Player.Splitter1.Position2D, closePosition))
                        {
                            // Sets hasClosed so that the inactive branch of Update never reopens
                            // this bubble.
                            hasClosed = true;
                            return true;
                        }
                    }
                    break;
                case SpeechRenderingCondition.AtGoal:
                    {
                        // Also sets hasClosed when used as the open condition. The bubble then
                        // opens and, because Update skips the close test once hasClosed is set,
                        // stays open.
                        if (level.Player.HasFinished)
                        {
                            hasClosed = true;
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        private bool PositionIsNearPoint(Vector2 objectPosition, Vector2 desiredPosition)
        {
            // Inclusive box of 5 units on each side: a desired point of (100, 50) accepts (104,
            // 46) and (105, 55) but not (106, 50).
            if ((objectPosition.X >= desiredPosition.X - 5) && (objectPosition.X <= desiredPosition.X + 5))
            {
                if ((objectPosition.Y >= desiredPosition.Y - 5) && (objectPosition.Y <= desiredPosition.Y + 5))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Draws straight into spriteBatch without calling Begin or End, so the caller must already
        /// have begun it. The world position at z = 0 is projected to screen pixels through the
        /// camera, and the box is the text size plus 20 pixels, centred on that point.
        /// </summary>
        public void DrawRoundedEdges(SpriteBatch spriteBatch, Camera camera)
        {
            Vector3 screenPosition = Global.Graphics.GraphicsDevice.Viewport.Project(new Vector3(position, 0), camera.Projection, camera.View, Matrix.Identity);
            Vector2 position2D = new Vector2(screenPosition.X, screenPosition.Y);

            Vector2 textMeasure = font.MeasureString(text);

            width = (int)textMeasure.X + 20;
            height = (int)textMeasure.Y + 20;

            Vector2 tailPosition = position2D;
            // Screen Y grows downward, so moving half the height down puts the tail at the
            // bubble's bottom edge; drawing it first lets the box cover any part that overlaps.
            tailPosition.Y = tailPosition.Y + (height / 2);
            Vector2 textureOrigin = Global.GetTextureOrigin(tailTexture);
            spriteBatch.Draw(tailTexture, tailPosition, null, color, 0, textureOrigin, 1, SpriteEffects.None, 0);

            rect = new Rectangle((int)position2D.X - (width / 2), (int)position2D.Y - (height / 2), width, height);

            spriteBatch.Draw(backgroundTexture, rect, color);

            // Adds strips cornerSize thick outside each side of rect, leaving the four corner
            // squares for the corner texture. Text 80 by 16 at screen (400, 300) gives rect (350,
            // 282, 100, 36), a top strip of (350, 277, 100, 5), and corners at (345, 277), (450,
            // 277), (345, 318) and (450, 318).
            rects[0] = new Rectangle(rect.X, rect.Y - cornerSize, width, cornerSize);
            rects[1] = new Rectangle(rect.X - cornerSize, rect.Y, cornerSize, height);
            rects[2] = new Rectangle(rect.X + width, rect.Y, cornerSize, height);
            rects[3] = new Rectangle(rect.X, rect.Y + height, width, cornerSize);

            for (int i = 0; i < 4; i++)
            {
                spriteBatch.Draw(backgroundTexture, rects[i], color);
            }

            positions[0] = new Vector2(rect.X - cornerSize, rect.Y - cornerSize);
            positions[1] = new Vector2(rect.X + width, rect.Y - cornerSize);
            positions[2] = new Vector2(rect.X - cornerSize, rect.Y + height);
            positions[3] = new Vector2(rect.X + width, rect.Y + height);

            // One corner image, flipped horizontally, vertically or both, serves all four corners;
            // it is drawn at native size from its top-left.
            spriteBatch.Draw(cornerTexture, positions[0], color);
            spriteBatch.Draw(cornerTexture, positions[1], null, color, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
            spriteBatch.Draw(cornerTexture, positions[2], null, color, 0, Vector2.Zero, 1, SpriteEffects.FlipVertically, 0);
            spriteBatch.Draw(cornerTexture, positions[3], null, color, 0, Vector2.Zero, 1, SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally, 0);

            // The text is drawn last so it sits above the box, in black whatever the bubble
            // colour.
            Hud.DrawCenteredString(spriteBatch, font, text, position2D, Color.Black);

        }
        /// <summary>
        /// Uses the same projection and layout as DrawRoundedEdges, but with a white tail and box
        /// and no edge strips or corners; its local width and height leave the fields untouched.
        /// </summary>
        public void DrawSquareCorners(SpriteBatch spriteBatch, Camera camera)
        {
            Vector3 screenPosition = Global.Graphics.GraphicsDevice.Viewport.Project(new Vector3(position, 0), camera.Projection, camera.View, Matrix.Identity);
            Vector2 position2D = new Vector2(screenPosition.X, screenPosition.Y);

            Vector2 textMeasure = font.MeasureString(text);

            int width = (int)textMeasure.X + 20;
            int height = (int)textMeasure.Y + 20;

            Vector2 tailPosition = position2D;
            tailPosition.Y = tailPosition.Y + (height / 2);
            Vector2 textureOrigin = Global.GetTextureOrigin(tailTexture);
            spriteBatch.Draw(tailTexture, tailPosition, null, Color.White, 0, textureOrigin, 1, SpriteEffects.None, 0);

            rect = new Rectangle((int)position2D.X - (width / 2), (int)position2D.Y - (height / 2), width, height);

            spriteBatch.Draw(backgroundTexture, rect, Color.White);

            Hud.DrawCenteredString(spriteBatch, font, text, position2D, Color.Black);

        }
        #endregion
        #endregion


    }
}
