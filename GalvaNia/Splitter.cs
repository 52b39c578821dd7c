/*
 * Drives one furry ball character. It owns a large and a small circle body in the Farseer
 * simulator, runs a per-frame state machine over the level's intro, play and finish states, turns
 * pad and keyboard input into impulses, and draws the ball as stacked fur shells with particle
 * effects. Only one body/geom pair is in the simulator at a time: Split and ResetSize swap which
 * pair the inherited body and geom fields point at, and most physics calls act on that active
 * pair. Update reads DrawColour each frame to pick collision categories, and OnIce caches its ray
 * result for the input handlers. A single timer, wait, counts the burn, pop and goal delays, and
 * Reset zeroes it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Particle3DSample;

namespace GalvaNia
{
    public class Splitter : GameObject
    {
        /// <summary>
        /// Pad index used for every input query and for goal vibration; controllingPlayer casts it
        /// to int for the InputState calls.
        /// </summary>
        PlayerIndex playerIndex = SYTAREL_Statics.playerOne;
        Random rnd = new Random();
        int controllingPlayer { get { return (int)playerIndex; } }

        /// <summary>
        /// Level's player, compared against in OnCollision and Draw to tell whether this instance
        /// is Splitter1 or the other splitter.
        /// </summary>
        Player player;
        int id;
        /// <summary>
        /// Last result of OnIce. It scales movement force in the input handlers and slows the
        /// visual roll in Update.
        /// </summary>
        bool m_onIce;
        bool m_bCanControl = true;
        bool m_bIsBurning = false;
        bool m_bIsPopped = false;
        public Vector2 CannonDir;
        /// <summary>
        /// Jump only applies its impulse while this is true; in this class it is only ever assigned
        /// true, in the constructor and in OnCollision.
        /// </summary>
        private bool isOnGround;
        private bool isOnMovingPlatform;
        /// <summary>
        /// Cleared at the start of every Update, so MoveOnMovingPlatform shifts the body at most
        /// once per frame.
        /// </summary>
        bool HasMovedOnce = false;

        /// <summary>
        /// Tuning for the joined (large) form. BigMovement is also reused as a plain 2.5 value: the
        /// ice ray length, the goal delay in seconds and particle offsets.
        /// </summary>
        public const float BigScale = 1.0f;
        public const float BigMass = 1.0f;
        public const float BigRadius = 2.0f;
        public const float BigMovement = 2.5f;
        public const float BigJumpForce = 50f;
        public const float BigMaxSpeed = 20.0f;
        /// <summary>
        /// Goal spun in Draw once ReachedGoal is set; it may be null.
        /// </summary>
        public Goal LevelGoal;

        /// <summary>
        /// Tuning for the split (small) form. SmallMovement also serves as the eye scale in the
        /// small and popped eye layouts.
        /// </summary>
        public const float SmallScale = 0.7f;
        public const float SmallMass = 0.2f;
        public const float SmallRadius = 1.0f;
        public const float SmallMovement = 0.3f;
        public const float SmallJumpForce = 12.5f;
        public const float SmallMaxSpeed = 40.0f;

        /// <summary>
        /// Gates all three input handlers. It is set false when the splitter is crushed and
        /// restored by Reset.
        /// </summary>
        public bool CanControl
        {
            get { return m_bCanControl; }
            set { m_bCanControl = value; }
        }
        public bool IsBurning
        {
            get { return m_bIsBurning; }
            set { m_bIsBurning = value; }
        }
        public bool IsPopped
        {
            get { return m_bIsPopped; }
            set { m_bIsPopped = value; }
        }
        /// <summary>
        /// Selects the cannon branch in HandleInput and HandleInputLeft. Both handlers clear it at
        /// the end of every controlled call, so it has to be set again before each call.
        /// </summary>
        public bool IsInCannon
        {
            get;
            set;
        }
        public bool ReachedGoal
        {
            get;
            set;
        }
        public Geom LargeGeom
        {
            get { return m_largeGeom; }
            set { m_largeGeom = value; }
        }
        public Geom SmallGeom
        {
            get { return m_smallGeom; }
            set { m_smallGeom = value; }
        }
        /// <summary>
        /// Besides tinting the fur, the colour decides collision categories every Update: Blue,
        /// Red, or anything else.
        /// </summary>
        public Color DrawColour
        {
            get { return _drawColour; }
            set { _drawColour = value; }
        }
        public Model EyeModel
        {
            get { return eyeBall; }
            set { eyeBall = value; }
        }
        public Matrix LeftEyeWorld
        {
            get { return leftEyeWorld; }
            set { leftEyeWorld = value; }
        }
        public Matrix RightEyeWorld
        {
            get { return rightEyeWorld; }
            set { rightEyeWorld = value; }
        }
        /// <summary>
        /// Read by CanJump, the eye layout and the pop tint. Split and ResetSize do not change it;
        /// Reset sets it false.
        /// </summary>
        public bool IsSmall
        {
            get { return isSmall; }
            set { isSmall = value; }
        }

        /// <summary>
        /// Large and small physics pairs. Both are built once in the constructor and swapped in and
        /// out of the simulator rather than recreated.
        /// </summary>
        Geom m_largeGeom;
        Geom m_smallGeom;
        Body m_smallBody;
        Body m_largeBody;

        Color _drawColour;

        /// <summary>
        /// Smoke and fire play while burning, poof during the intro and goal, pop when crushed.
        /// </summary>
        ParticleSystem smokeParticles;
        ParticleSystem fireParticles;
        ParticleSystem poofParticles;
        ParticleSystem popParticles;

        #region Googly effect and stuff

        /// <summary>
        /// Sent to the fur shader as the Displacement parameter; Draw doubles it each frame.
        /// </summary>
        Vector3 displacement;
        
        Texture2D furTexture;
        Effect furEffect;
        Model eyeBall;

        Matrix leftEyeWorld;
        Matrix rightEyeWorld;

        /// <summary>
        /// nrOfLayers sets both how many layers FillFurTexture spreads hairs over and how many
        /// shell passes Draw renders. density is the fraction of texels that receive a hair.
        /// </summary>
        int nrOfLayers = 25;
        float maxHairLength = 0.2f;
        float density = 0.1f;
        
        bool isSmall;

        #endregion

        /// <summary>
        /// Hit list from the most recent IsEncroachedFromVector call, returned as-is by
        /// GetEncroachedData.
        /// </summary>
        List<GeomPointPair> m_EncroachList = new List<GeomPointPair>();
        /// <summary>
        /// Ray end point reused across encroachment checks to avoid a new vector per call.
        /// </summary>
        Vector2 rayB = new Vector2();
        /// <summary>
        /// One-shot flag so Burninate applies its hop impulse only once per burn. Reset rearms it.
        /// </summary>
        bool yowch = true;
        /// <summary>
        /// Latest GameTime from Update, kept because Draw takes no GameTime but the particle
        /// systems need one.
        /// </summary>
        GameTime gt = new GameTime();
        /// <summary>
        /// Shared seconds counter for the burn, pop and goal delays.
        /// </summary>
        float wait;

        /// <summary>
        /// Builds both physics pairs, leaves only the large pair in the simulator, and launches the
        /// ball from far below its start for the intro rise.
        /// </summary>
        public Splitter(Level level,  
                string modelName, Vector3 position,
                bool isStatic, bool isActive, int id) :
            base(level, modelName, position, isActive, isStatic)
        {
            this.id = id;
            player = level.Player;
            texture = AssetManager.GetTexture("bigtiger");

            furEffect = AssetManager.GetEffect("FurEffect");
            EyeModel = AssetManager.GetModel("spherehighPoly");

            furTexture = new Texture2D(level.ScreenManager.GraphicsDevice, 500, 500, false, SurfaceFormat.Color);
            
            radius = BigRadius;
            mass = BigMass;

            // Large pair starts in Cat10 colliding with nothing. Update reassigns categories from
            // DrawColour every frame, so these values only hold until the first Update.
            m_largeBody = BodyFactory.Instance.CreateCircleBody(level.PhysicsSimulator,
                radius, mass);
            m_largeGeom = GeomFactory.Instance.CreateCircleGeom( level.PhysicsSimulator, 
                m_largeBody, radius, 50);
            m_largeBody.Position = new Vector2(position.X, position.Y);
            m_largeBody.IsStatic = isStatic;
            m_largeGeom.Owner = this;
            m_largeGeom.RestitutionCoefficient = 0.05f;
            m_largeGeom.FrictionCoefficient = 0.1f;
            m_largeGeom.CollisionCategories = CollisionCategory.Cat10;
            m_largeGeom.CollidesWith = CollisionCategory.None;
            m_largeGeom.OnCollision += OnCollision;

            // The small circle is created with its own radius and mass; the field values are
            // overwritten and not restored afterwards.
            radius = 1.4f;
            mass = SmallMass;
            m_smallBody = BodyFactory.Instance.CreateCircleBody(level.PhysicsSimulator,
                radius, mass);
            m_smallGeom = GeomFactory.Instance.CreateCircleGeom(level.PhysicsSimulator, 
                m_smallBody, radius, 100);
            m_smallGeom.Owner = this;
            m_smallGeom.RestitutionCoefficient = 0.05f;
            m_smallGeom.FrictionCoefficient = 0.1f;
            m_smallGeom.OnCollision += OnCollision;
            
            // The factories add the small pair to the simulator, so it is removed here. Split adds
            // it back when the ball divides.
            level.PhysicsSimulator.Remove(m_smallGeom);
            level.PhysicsSimulator.Remove(m_smallBody);
            
            // The inherited body and geom start on the large pair, so every later call on body or
            // geom acts on the large ball until Split.
            body = m_largeBody;
            geom = m_largeGeom;

            

            // Generated once per splitter, and reused by every Draw.
            FillFurTexture(furTexture, density);

            
            // Places the ball four level heights below its start with collision off, so it can
            // rise through the scenery during the intro.
            SetPosition(new Vector2(startPosition.X,startPosition.Y - level.Height * 4));
            geom.CollisionEnabled = false;

            // Impulse is the gap from body to start plus four level heights. With the body already
            // lowered, the gap equals the drop, so the impulse is twice it: start Y 10 and height
            // 20 put the body at -70, giving 80 + 80 = 160.
            ApplyImpulse(new Vector2(0, (startPosition.Y - body.Position.Y) + (level.Height * 4)));
            isOnGround = true;

            // Four particle systems are created on the main game and initialised immediately;
            // DrawOrder decides their order among the game's drawable components.
            smokeParticles = new SmokePlumeParticleSystem(GameStateManagementGame.MainGame, GameStateManagementGame.MainGame.Content);
            smokeParticles.DrawOrder = 100;
            smokeParticles.Initialize();

            fireParticles = new FireParticleSystem(GameStateManagementGame.MainGame, GameStateManagementGame.MainGame.Content);
            fireParticles.DrawOrder = 200;
            fireParticles.Initialize();

            poofParticles = new ExplosionParticleSystem(GameStateManagementGame.MainGame, GameStateManagementGame.MainGame.Content);
            poofParticles.DrawOrder = 200;
            poofParticles.Initialize();

            popParticles = new PopParticleSystem(GameStateManagementGame.MainGame, GameStateManagementGame.MainGame.Content);
            popParticles.DrawOrder = 500;
            popParticles.Initialize();
        }

        /// <summary>
        /// Encodes, per texel, which fur shell a hair reaches. The red channel holds the square
        /// root of the layer fraction, alpha is full for hair texels, and every other texel stays
        /// fully transparent. The shader compares this against the current layer when drawing
        /// shells.
        /// </summary>
        private void FillFurTexture(Texture2D furTexture, float density)
        {
            //Create a helper variable nrOfHairs that holds the number of black pixels which
            //will be spread over the texture
            int width = furTexture.Width;
            int height = furTexture.Height;
            // Example for the 500 by 500 texture: 250000 texels at density 0.1 give 25000 hairs,
            // so 1000 per layer. Hair number 12345 falls in layer 12, and sqrt(12/25) ≈ 0.693
            // gives red 176. The layer reaches at most 24, because i stays below 25000.
            int nrOfHairs = width * height;

            //Create an array of Colors and fill it all with Color.Transparent
            Color[] data = new Color[nrOfHairs];
            // Seeded from the clock, so each splitter gets a different hair pattern.
            Random random = new Random();
            // Texels never picked stay zero in every channel, meaning no hair at any layer.
            for (int i = 0; i < nrOfHairs; i++) data[i] = Color.TransparentBlack;

            //Use the density float to determine the number of hairs (black pixels) for each

            //layer
            int totalHairs = (int)(density * nrOfHairs);
            
            //Assuming nrOfHairs will be evenly distributed over nrOfLayers assign the number 
            //of hairs per layer
            int hairsPerLayer = totalHairs / nrOfLayers;

            //draw that amount of hairs into the data using the following loop:
            for (int i = 0; i < totalHairs; i++)
            {
                //Calculate random row and column indexes for a pixel
                int randomRow = random.Next(height);
                // Two hairs can pick the same texel. The later one overwrites it, and because i
                // only grows it carries the higher layer; layerNumber divides by hairsPerLayer, so
                // density times texels must be at least nrOfLayers or that division fails.
                int randomColumn = random.Next(width);

                //Use the integer division to calculate the layer number between zero
                //and nrOfLayers from the fact that the individual layers will have
                // 'hairsPerLayer' nr of hairs in them.
                int layerNumber = i / hairsPerLayer;

                //Calculate the alpha value of the color (i.e. how transparent the color
                //will be)
                float alpha = (float)layerNumber/(float)nrOfLayers;

                //alpha basically represents how thick or thin a cross-section of the hair

                //would be.
                //if, for example, we were to think of the lowest layer, the cross-section
                //of the hair

                //would be as thin as it could get, at the highest layer however the particular

                //cross-section would have a lot of fur covering up the skin.

                //Since we have more hairs at the bottom than at the top, we have to

                //make this dependency non-linear. Use the C# MAth class's sqrt() method

                //to do this

                alpha = (float)Math.Sqrt(alpha);

                //Assign the new values for the alpha to the chosen pixel
                data[randomRow * width + randomColumn] = new Color((int)(alpha*255), 0, 0, 255);

            }

            //Upload the new pixels into the furTexture:
            furTexture.SetData(data);
        }

        /// <summary>
        /// Casts a 5 unit ray straight down from the centre, which starts inside the splitter's own
        /// circle. At least two hits are required before a jump is allowed. A large splitter may
        /// not jump off an AirLift, but a small one may.
        /// </summary>
        public bool CanJump()
        {
            Vector2 end = new Vector2(Position2D.X, Position2D.Y - 5);
            
            List<GeomPointPair> list = RayHelper.LineSegmentAllGeomsIntersect(Position2D, end, level.PhysicsSimulator, false);

            if (list.Count > 1)
            {

                foreach (GeomPointPair geomPointPair in list)
                {
                    if (((geomPointPair.Geom.Owner is AirLift) && IsSmall == false))
                    {
                        return false;
                    }

                }
                // The jump sound plays here, whenever the check passes, even though Jump may still
                // refuse the impulse when isOnGround is false.
                Sound.Play("Jump");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Casts a ray BigMovement (2.5) units down, and any IceBlock owner among the hits counts
        /// as being on ice. The result is cached in m_onIce for the input handlers and the roll
        /// speed in Update.
        /// </summary>
        public bool OnIce()
        {

            Vector2 end = new Vector2(Position2D.X, Position2D.Y - BigMovement);

            List<GeomPointPair> list = RayHelper.LineSegmentAllGeomsIntersect(Position2D, end, level.PhysicsSimulator, false);

            foreach (GeomPointPair geomPointPair in list)
            {
                if (geomPointPair.Geom.Owner is IceBlock)
                {
                    m_onIce = true;
                    return true;
                }
            }
            m_onIce = false;
            return false;
        }

        public List<GeomPointPair> GetEncroachedData()
        {
            return m_EncroachList;
        }

        /// <summary>
        /// True only when squeezed from both sides. Because of short-circuiting, m_EncroachList
        /// afterwards holds the right-hand ray if the left one hit, and the left-hand ray
        /// otherwise.
        /// </summary>
        public bool IsEncroachedFromLeftRight()
        {
            if (IsEncroachedFromLeft() && IsEncroachedFromRight())
            {

                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern vertically. Positive Y is up here, matching the downward ray in CanJump.
        /// </summary>
        public bool IsEncroachedFromUpDown()
        {
            if (IsEncroachedFromAbove() && IsEncroachedFromBelow())
            {

                return true;
            }
            return false;
        }

        public bool IsEncroachedFromLeft() 
        {
            if (IsEncroachedFromVector(-5, 0))
            {
                return true;
            }
            return false;
        }
        public bool IsEncroachedFromRight()
        {
            if (IsEncroachedFromVector(5, 0))
            {
                return true;
            }
            return false;
        }
        public bool IsEncroachedFromAbove()
        {
            if (IsEncroachedFromVector(0, 5))
            {
                return true;
            }
            return false;
        }
        public bool IsEncroachedFromBelow()
        {
            if (IsEncroachedFromVector(0, -5))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Casts from the centre to the centre plus the offset, and reports a hit on anything
        /// except either splitter's active geom. It returns on the first foreign geom, and the full
        /// hit list is kept in m_EncroachList.
        /// </summary>
        public bool IsEncroachedFromVector(float Xoffset, float Yoffset)
        {

            rayB.X = Position2D.X + Xoffset;
            rayB.Y = Position2D.Y + Yoffset;

            //if the ray collides with something that is not self, return true
            m_EncroachList = RayHelper.LineSegmentAllGeomsIntersect(Position2D, rayB, level.PhysicsSimulator, true);
            foreach (GeomPointPair geomPointPair in m_EncroachList)
            {
                if (geomPointPair.Geom != level.Player.Splitter1.geom && geomPointPair.Geom != level.Player.Splitter2.geom)
                {
                    return true;
                }
            }
            return false;
        }



        public override void Update(GameTime gameTime)
        {
            // Rearms the once-per-frame platform move before any platform can call in.
            HasMovedOnce = false;
            gt = gameTime;

            // Blue splitters sit in Cat10 and pass through other Cat10 geoms, red ones do the same
            // with Cat11, and every other colour, including the black used while burning, uses
            // Cat1 and hits everything. This runs every frame, overriding the categories set by
            // the constructor and ResetSize.
            if (DrawColour == Color.Blue)
            {
                geom.CollisionCategories = CollisionCategory.Cat10;
                geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat10;
            }
            else if (DrawColour == Color.Red)
            {
                geom.CollisionCategories = CollisionCategory.Cat11;
                geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat11;
            }
            else
            {
                geom.CollisionCategories = CollisionCategory.Cat1;
                geom.CollidesWith = CollisionCategory.All;
            }

            switch (level.CurrentState)
            {
                // Intro: the ball rises from below while emitting three poof particles per frame,
                // 5 units under its centre. Once it reaches its start height, play begins.
                case LevelState.Intro:
                    base.Update(gameTime);
                    poofParticles.Update(gameTime);
                    Vector3 adjust = Position;
                    adjust.Y -= 5f;
                    poofParticles.AddParticle(adjust, Vector3.Zero);
                    poofParticles.AddParticle(adjust, Vector3.Zero);
                    poofParticles.AddParticle(adjust, Vector3.Zero);

                    gt = gameTime;
                    if (position.Y >= startPosition.Y)
                    {
                        geom.OnCollision += OnCollision;
                        // The intro rose through the scenery with collision off; play needs it on.
                        geom.CollisionEnabled = true;

                        // Switching state here hands later frames to the InGame branch.
                        level.CurrentState = LevelState.InGame;
                        Sound.Play("swish");
                    }
                    break;

                case LevelState.InGame:
                    smokeParticles.Update(gameTime);
                    fireParticles.Update(gameTime);
                    popParticles.Update(gameTime);

                    // While burning, the ball turns black and shows the other texture, emits smoke
                    // and fire each frame, and hops once. The level resets after 4.5 seconds of
                    // accumulated wait.
                    if (IsBurning)
                    {
                        DrawColour = Color.Black;
                        texture = AssetManager.GetTexture("cannon");
                        wait += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        Burninate();
                        gt = gameTime;
                        if (wait > 4.5f)
                        {
                            level.Reset();
                        }

                    }

                    // A popped splitter stops moving under its own update. Pop particles spawn
                    // only during the first second, and the level resets after 4.5 seconds.
                    if (IsPopped)
                    {
                        wait += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        gt = gameTime;

                        if (wait < 1.0f)
                        {
                            Pop();
                        }
                        if (wait > 4.5f)
                        {
                            level.Reset();
                        }

                    }
                    else
                    {
                        // Visual roll follows horizontal speed: at vx 10 it turns 0.05 per frame,
                        // or 0.0125 on ice. m_onIce here is still last frame's value, because
                        // OnIce runs further down.
                        if (!m_onIce)
                        {
                            rotation += (body.LinearVelocity.X / 200f);
                        }
                        if (m_onIce)
                        {
                            rotation += (body.LinearVelocity.X / 800f);
                        }

                        // Bounces only on fast vertical movement (|vy| above 8) and lands dead
                        // otherwise. This overwrites whatever restitution OnCollision or
                        // MoveOnMovingPlatform set.
                        if (body.LinearVelocity.Y > 8f || body.LinearVelocity.Y < -8f)
                        {
                            geom.RestitutionCoefficient = 0.8f;
                        }
                        else
                        {
                            geom.RestitutionCoefficient = 0f;
                        }

                        // Snaps small drift to rest: below 1 unit of speed while joined, and below
                        // 0.5 once split. A speed of 0.8 therefore stops a joined ball but not a
                        // split one.
                        if (body.LinearVelocity.Length() < 1f && !level.Player.IsSplit)
                        {
                            body.LinearVelocity = Vector2.Zero;
                        }
                        else if (body.LinearVelocity.Length() < 0.5)
                        {
                            body.LinearVelocity = Vector2.Zero;
                        }

                        // Friction is set on both geoms, so the inactive pair already matches when
                        // Split or ResetSize swaps it in.
                        if (OnIce())
                        {
                            m_largeGeom.FrictionCoefficient = 0.01f;
                            m_smallGeom.FrictionCoefficient = 0.01f;
                        }
                        else
                        {
                            m_largeGeom.FrictionCoefficient = 0.1f;
                            m_smallGeom.FrictionCoefficient = 0.1f;
                        }


                        // After reaching the goal, poof particles spawn until wait passes
                        // BigMovement (2.5 seconds). Then the level either enters Finish,
                        // unlocking the next level and saving, or loads FinishScreen directly for
                        // the level Ids tested below.
                        if (ReachedGoal)
                        {
                            wait += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            poofParticles.Update(gameTime);
                            adjust = Position;
                            adjust.Y -= 5f;
                            poofParticles.AddParticle(adjust, Vector3.Zero);

                            gt = gameTime;
                            if (wait > BigMovement)
                            {
                                if ( level.Data.Id != 39 && (! Guide.IsTrialMode || level.Data.Id != 9) )
                                {
                                    wait = 0;
                                    //go to appropriate finish screen.
                                    level.CurrentState = LevelState.Finish;
                                    // Unlocks index Global.LevelId + 1, so IsUnlocked must have an
                                    // entry past the current level.
                                    SYTAREL_Statics.googlySave.IsUnlocked[Global.LevelId + 1] = true;
                                    SYTAREL_Statics.DoSaveGame();
                                    Finish();
                                    // Vibration is started here and not stopped anywhere in this
                                    // class.
                                    GamePad.SetVibration(SYTAREL_Statics.playerOne, 0.75f, 0.75f);
                                    Sound.Play("Woosh");
                                    level.CameraType = CameraType.LastPosition;
                                }
                                else
                                {
                                    LoadingScreen.Load(level.ScreenManager, false, SYTAREL_Statics.playerOne, new FinishScreen());
                                }
                            }
                        }
                        // Physics-driven base update only runs while not popped, so a popped ball
                        // freezes in place visually.
                        base.Update(gameTime);
                    }
                    break;
                // Finish: while ReachedGoal is set, Finish() fires again every second, adding
                // another upward impulse. Once the ball passes Y 300, it is moved to Y 100 and the
                // level is marked Completed.
                case LevelState.Finish:
                    if (ReachedGoal)
                    {
                        wait += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        poofParticles.Update(gameTime);
                        adjust = Position;
                        adjust.Y -= 5f;
                        poofParticles.AddParticle(adjust, Vector3.Zero);

                        gt = gameTime;
                        if (wait > 1f)
                        {
                            wait = 0;
                            Finish();
                            level.CameraType = CameraType.LastPosition;
                            level.CurrentState = LevelState.Finish;

                        }
                    }
                    if (body.Position.Y >= 300f)
                    {
                        SetPosition(new Vector2(body.Position.X, 100f));
                        level.CurrentState = LevelState.Completed;
                    }
                    base.Update(gameTime);

                    break;
            }

            // Keeps poof particles animating whatever the state, so a burst started in the intro
            // or at the goal can fade out.
            if (poofParticles.HasParticles)
            {
                poofParticles.Update(gameTime);

            }

            // Eye matrices are built as scale, then the ball's world, then a fixed translation.
            // The eye offsets are therefore applied in world space and do not turn with the ball's
            // roll. The popped layout drops the eyes lower and wider.
            if (IsPopped == false)
            {
                rightEyeWorld = Matrix.CreateScale(SmallMovement) * world * Matrix.CreateTranslation(0.2f, 0.8f, 2f);
                leftEyeWorld = Matrix.CreateScale(SmallMovement) * world * Matrix.CreateTranslation(-0.2f, 0.8f, 2f);
            }
            else
            {
                rightEyeWorld = Matrix.CreateScale(SmallMovement) * world * Matrix.CreateTranslation(0.6f, -1.5f, 2f);
                leftEyeWorld = Matrix.CreateScale(SmallMovement) * world * Matrix.CreateTranslation(-0.6f, -1.5f, 2f);
            }

            // The large ball overrides the layout above with smaller, higher, wider-set eyes,
            // unless it has popped.
            if (isSmall == false  && !IsPopped)
            {
                rightEyeWorld = Matrix.CreateScale(0.25f) * world * Matrix.CreateTranslation(0.4f, 1.2f, 2f);
                leftEyeWorld = Matrix.CreateScale(0.25f) * world * Matrix.CreateTranslation(-0.4f, 1.2f, 2f);
            }

        }

        /// <summary>
        /// Called every burning frame. Smoke spawns 5 units below the centre and fire 2.5 below it.
        /// Random.Next excludes its upper bound, so the single hop has Y of 3, 4 or 5 and X of -1
        /// or 0.
        /// </summary>
        public void Burninate()
        {
            Vector3 adjust = Position;
            adjust.Y -= 5f;
            smokeParticles.AddParticle(adjust, Vector3.Zero);
            adjust.Y += BigMovement;
            fireParticles.AddParticle(adjust, Vector3.Zero);
            if (yowch)
            {
                Vector2 jump = new Vector2();
                Random random = new Random();
                jump.Y = random.Next(3, 6);
                jump.X = random.Next(-1, 1);
                ApplyImpulse(jump);
                yowch = false;
            }
        }

        /// <summary>
        /// Spawns one pop particle 2.5 units below the centre, pushed 7 units along +Z.
        /// </summary>
        public void Pop()
        {
            Vector3 adjust = Position;
            adjust.Y = adjust.Y - BigMovement;
            adjust.Z = adjust.Z + 7.0f;
            popParticles.AddParticle(adjust, Vector3.Zero);
        }

        /// <summary>
        /// Switches to the small pair at the given point. It disables the large body and removes it
        /// from the simulator, adds the small pair at rest, and repoints body and geom. Scale drops
        /// to 0.6 and the eyes are re-placed at once. It must alternate with ResetSize, because
        /// each removes the active pair and adds the other.
        /// </summary>
        public void Split(Vector2 position)
        {
            this.position = new Vector3(position, 0);
            m_smallBody.Position = position;
            LargeGeom.CollisionEnabled = false;

            SmallGeom.CollisionEnabled = true;
            m_smallBody.LinearVelocity = Vector2.Zero;

            m_largeBody.Enabled = false;

            level.PhysicsSimulator.Remove(m_largeGeom);
            level.PhysicsSimulator.Remove(m_largeBody);

            level.PhysicsSimulator.Add(m_smallBody);
            level.PhysicsSimulator.Add(m_smallGeom);

            body = m_smallBody;
            geom = m_smallGeom;
            Scale = 0.6f;

            rightEyeWorld = Matrix.CreateScale(SmallMovement) * world * Matrix.CreateTranslation(0.2f, 0.8f, 2f);
            leftEyeWorld = Matrix.CreateScale(SmallMovement) * world * Matrix.CreateTranslation(-0.2f, 0.8f, 2f);
        }

        /// <summary>
        /// Reverse of Split. The large pair is placed where the small one was, at rest, and put
        /// back into the simulator. Categories are Cat1 colliding with nothing until the next
        /// Update reassigns them from DrawColour.
        /// </summary>
        public void ResetSize()
        {
            m_largeBody.Enabled = true;

            SmallGeom.CollisionEnabled = false;
            LargeGeom.CollisionEnabled = true;

            m_largeBody.Position = Position2D;
            m_largeBody.LinearVelocity = Vector2.Zero;
            level.PhysicsSimulator.Remove(m_smallGeom);
            level.PhysicsSimulator.Remove(m_smallBody);
            level.PhysicsSimulator.Add(m_largeBody);
            level.PhysicsSimulator.Add(m_largeGeom);

            body = m_largeBody;
            geom = m_largeGeom;

            geom.CollisionCategories = CollisionCategory.Cat1;
            geom.CollidesWith = CollisionCategory.None;
            Scale = 1.0f;
        }

        /// <summary>
        /// Collision handler registered on both geoms. Any contact counts as ground for Jump. It
        /// returns true so the simulator always resolves the contact.
        /// </summary>
        public bool OnCollision(Geom g1, Geom g2, ContactList contactList)
        {
            isOnGround = true;
            
            if (g2.Owner is Boulder)
            {
                geom.RestitutionCoefficient = 0.0f;
            }

            if (g2.Owner is IceBlock)
            {
                geom.RestitutionCoefficient = 0.2f;
            }

            // Crush check for moving platforms. It casts 2 units along the platform's direction of
            // travel, and if that ray meets any crush block, the splitter loses control, the
            // camera zooms on it, and it pops with a sound.
            if (g2.Owner is MovingPlatform)
            {
                if (!IsPopped)
                {
                    MovingPlatform platform = g2.Owner as MovingPlatform;
                    Vector2 checkCrush = Vector2.Normalize(platform.Velocity) * 2.0f;

                    List<Vector2> list = new List<Vector2>();
                    foreach (Geom crushcheck in level.CrushBlocks)
                    {
                        // The result list is shared across crush blocks, but the loop stops on the
                        // first hit, so leftover points from earlier blocks never matter.
                        RayHelper.LineSegmentGeomIntersect(Position2D, Position2D + checkCrush, crushcheck, true, ref list);
                        if (list.Count > 0)
                        {
                            CanControl = false;
                            if (this == player.Splitter1)
                            {
                                level.CameraType = CameraType.PlayerZoom;
                                level.Camera.LookAt = player.Splitter1.Position;
                            }
                            else
                            {
                                level.CameraType = CameraType.SplitterRight;
                                level.Camera.LookAt = player.Splitter2.Position;
                            }
                            Sound.Play("poof");
                            IsPopped = true;
                            break;
                        }
                    }
                }
            }
            // Crush check for falling platforms. If the platform lies within 2 units above and any
            // crush block lies within 2 units below, the splitter is pinned between them and pops.
            // No sound plays here, unlike the moving-platform case.
            if (g2.Owner is FallingPlatform)
            {
                List<Vector2> result = new List<Vector2>();
                RayHelper.LineSegmentGeomIntersect(Position2D, Position2D + Vector2.UnitY * 2, g2, true, ref result);

                if (result.Count > 0)
                {
                    result.Clear();
                    foreach (Geom crushCheck in level.CrushBlocks)
                    {
                        RayHelper.LineSegmentGeomIntersect(Position2D, Position2D - Vector2.UnitY * 2, crushCheck, true, ref result);
                        if (result.Count > 0)
                        {
                            CanControl = false;
                            if (this == player.Splitter1)
                            {
                                level.CameraType = CameraType.PlayerZoom;
                                level.Camera.LookAt = player.Splitter1.Position;
                            }
                            else
                            {
                                level.CameraType = CameraType.SplitterRight;
                                level.Camera.LookAt = player.Splitter2.Position;
                            }
                            IsPopped = true;
                            break;
                        }
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Carries the splitter along by moving its position directly by the velocity. Thanks to
        /// HasMovedOnce, only the first call per frame moves it; a zero velocity just clears
        /// isOnMovingPlatform.
        /// </summary>
        public void MoveOnMovingPlatform(Vector2 velocity)
        {
            geom.RestitutionCoefficient = 0.4f;

            if (!HasMovedOnce)
            {
                HasMovedOnce = true;
                if (velocity != Vector2.Zero)
                {
                    this.body.Position += velocity;

                    isOnMovingPlatform = true;
                }
                else
                {
                    isOnMovingPlatform = false;
                }
            }
        }

        public void ApplyImpulse(Vector2 impulse)
        {
            body.ApplyImpulse(ref impulse);
        }

        /// <summary>
        /// Goal exit: collision is turned off and the ball gets an upward impulse of 125. The
        /// Finish state repeats this every second until the ball passes Y 300.
        /// </summary>
        public void Finish()
        {
            geom.CollisionResponseEnabled = false;
            geom.CollisionEnabled = false;
            ApplyImpulse(new Vector2(0, 125));
        }

        /// <summary>
        /// Control for the joined ball. X input is the sum of both sticks, so 0.6 + 0.6 gives 1.2
        /// and a force of 3.0, or 0.75 on ice. Held A/D or arrow keys replace it with -1 or 1, and
        /// right wins when both are held. Any trigger, shoulder, W or Up jumps.
        /// </summary>
        public void HandleInput(InputState input)
        {
            if (m_bCanControl)
            {
                float x_movement = input.GetLeftThumbStick(controllingPlayer).X + input.GetRightThumbStick(controllingPlayer).X;
                Vector2 theForce = new Vector2(0, 0);
                
                if (input.IsKeyDown(Keys.Left) || input.IsKeyDown(Keys.A))
                {
                    x_movement = -1;
                }
                if (input.IsKeyDown(Keys.Right) || input.IsKeyDown(Keys.D))
                {
                    x_movement = 1;
                }

                if (!m_onIce)
                {
                    theForce.X = Splitter.BigMovement * (x_movement);
                }
                else
                {
                    theForce.X = Splitter.BigMovement * (x_movement) * 0.25f;
                }

                if (!IsInCannon && !ReachedGoal)
                {
                    if (input.IsLeftTriggerPressed(controllingPlayer) || input.IsRightTriggerPressed(controllingPlayer) || input.IsButtonPressed(Buttons.LeftShoulder, controllingPlayer)  || input.IsButtonPressed(Buttons.RightShoulder, controllingPlayer)|| input.IsKeyPressed(Keys.W) || input.IsKeyPressed(Keys.Up))
                    {
                        if (CanJump())
                        {
                            // Vertical velocity is zeroed before the jump, so jump height does not
                            // depend on how fast the ball was falling.
                            geom.body.LinearVelocity.Y = 0.0f;
                            Jump(Splitter.BigJumpForce);
                        }
                    }


                    body.ApplyImpulse(theForce);

                    // Speed is clamped after the impulse, so the large ball never exceeds 20
                    // sideways from input.
                    body.LinearVelocity.X = MathHelper.Clamp(body.LinearVelocity.X, -BigMaxSpeed, BigMaxSpeed);
                }
                else
                {
                    // In the cannon, the left stick turns the barrel by a hundredth of its X per
                    // frame, and the ball's visual rotation mirrors it. The left trigger fires
                    // along CannonDir at 150 with bounce removed.
                    CannonRotation -= input.GetLeftThumbStick(controllingPlayer).X /100;
                    rotation = -CannonRotation;

                    if (input.IsLeftTriggerPressed(controllingPlayer))
                    {
                        Vector2 jump = CannonDir * 150.0f;
                        geom.RestitutionCoefficient = 0;
                        body.ApplyImpulse(jump);
                        IsInCannon = false;
                    }
                }
                IsInCannon = false;
            }

        }

        public float CannonRotation{get; set;}

        /// <summary>
        /// Left half after a split: left stick, A/D, and left trigger, left shoulder or W to jump,
        /// all with the small force and jump values. In the cannon, the stick sets CannonRotation
        /// directly, and firing applies a fixed impulse of (10, 200).
        /// </summary>
        public void HandleInputLeft(InputState input)
        {
            if (m_bCanControl)
            {
                float x_movement = input.GetLeftThumbStick(controllingPlayer).X;
                Vector2 theForce = new Vector2(0, 0);


                if (input.IsKeyDown(Keys.A))
                {
                    x_movement = -1;
                }
                if (input.IsKeyDown(Keys.D))
                {
                    x_movement = 1;
                }
                
                if (!m_onIce)
                {
                    theForce.X = Splitter.SmallMovement * (x_movement);
                }
                else
                {
                    theForce.X = Splitter.SmallMovement * (x_movement) * 0.25f;
                }
                theForce.X = MathHelper.Clamp(theForce.X, -SmallMaxSpeed, SmallMaxSpeed);

                if (!IsInCannon)
                {
                    if (input.IsLeftTriggerPressed(controllingPlayer) || input.IsButtonPressed(Buttons.LeftShoulder, controllingPlayer) || input.IsKeyPressed(Keys.W))
                    {
                        if (CanJump())
                        {
                            geom.body.LinearVelocity.Y = 0.0f;
                            Jump(Splitter.SmallJumpForce);
                        }
                    }


                    body.ApplyImpulse(theForce);

                    body.LinearVelocity.X = MathHelper.Clamp(body.LinearVelocity.X, -SmallMaxSpeed, SmallMaxSpeed);
                }
                else
                {
                    CannonRotation = 8000f * input.GetLeftThumbStick(controllingPlayer).X;

                    if (input.IsLeftTriggerPressed(controllingPlayer))
                    {
                        body.ApplyImpulse(new Vector2(10, 200));
                        IsInCannon = false;
                    }
                }
                IsInCannon = false;
            }

        }

        /// <summary>
        /// Right half after a split: right stick, arrow keys, and right trigger, right shoulder or
        /// Up to jump. There is no cannon branch, and IsInCannon is left unchanged.
        /// </summary>
        public void HandleInputRight(InputState input)
        {
            if (m_bCanControl)
            {
                float x_movement = input.GetRightThumbStick(controllingPlayer).X;
                Vector2 theForce = new Vector2(0, 0);


                if (input.IsKeyDown(Keys.Left))
                {
                    x_movement = -1;
                }
                if (input.IsKeyDown(Keys.Right))
                {
                    x_movement = 1;
                }

                if (!m_onIce)
                {
                    theForce.X = Splitter.SmallMovement * (x_movement);
                }
                else
                {
                    theForce.X = Splitter.SmallMovement * (x_movement) * 0.25f;
                }

                theForce.X = MathHelper.Clamp(theForce.X, -SmallMaxSpeed, SmallMaxSpeed);

                if (!IsInCannon)
                {
                    if (input.IsRightTriggerPressed(controllingPlayer) || input.IsButtonPressed(Buttons.RightShoulder, controllingPlayer) || input.IsKeyPressed(Keys.Up))
                    {
                        if (CanJump())
                        {
                            geom.body.LinearVelocity.Y = 0.0f;
                            Jump(Splitter.SmallJumpForce);
                        }
                    }


                    body.ApplyImpulse(theForce);
                    body.LinearVelocity.X = MathHelper.Clamp(body.LinearVelocity.X, -SmallMaxSpeed, SmallMaxSpeed);
                }
            }

        }

        /// <summary>
        /// Shared by all three handlers, which pass the big or small jump force; the impulse is
        /// skipped unless isOnGround is true.
        /// </summary>
        protected void Jump(float force)
        {
            if (isOnGround)
            {
                body.ApplyImpulse(new Vector2(0, force));
            }
        }

        /// <summary>
        /// Renders the ball as fur shells: the same model is drawn nrOfLayers times, with
        /// CurrentLayer rising from 0 to 24/25, and the shader shows only hairs tall enough for
        /// each shell. Burning, goal and pop effects are drawn afterwards.
        /// </summary>
        public override void Draw()
        {
            Camera mainCamera = level.Camera;

            if (IsActive && IsPopped == false)
            {
                displacement = Vector3.Multiply(displacement, 2);

                Matrix[] transforms = new Matrix[model.Bones.Count];
                model.CopyAbsoluteBoneTransformsTo(transforms);

                //render splitters.
                furEffect.Parameters["Displacement"].SetValue(displacement);
                furEffect.Parameters["MaxHairLength"].SetValue(maxHairLength);
                furEffect.Parameters["FurTexture"].SetValue(furTexture);
                furEffect.Parameters["View"].SetValue(mainCamera.View);

                furEffect.Parameters["Projection"].SetValue(mainCamera.Projection);

                // Colour components are passed as 0–255 byte values, not normalised floats.
                Vector4 colourOffset = new Vector4(_drawColour.R, _drawColour.G, _drawColour.B, _drawColour.A);

                furEffect.Parameters["MaxHairLength"].SetValue(maxHairLength);
                furEffect.Parameters["FurTexture"].SetValue(furTexture);
                furEffect.Parameters["Texture"].SetValue(texture);
                furEffect.Parameters["ColourOffset"].SetValue(colourOffset);
                
                // Uses the Begin/CommitChanges/End effect API: each shell's layer value must be
                // committed before its pass begins.
                furEffect.Begin();

                //use a loop to draw all 25 layers
                for (int i = 0; i < nrOfLayers; i++)
                {
                    furEffect.Parameters["CurrentLayer"].SetValue((float)i / (float)nrOfLayers);
                    furEffect.CommitChanges();
                    furEffect.CurrentTechnique.Passes[0].Begin();

                    DrawModelGeometry(transforms, furEffect, Global.Graphics);                    

                    furEffect.CurrentTechnique.Passes[0].End();

                }
                furEffect.End();

                if (poofParticles.HasParticles)
                {
                    poofParticles.SetCamera(mainCamera.View, mainCamera.Projection);
                    poofParticles.Draw(gt);
                }

                // While at the goal, every static scenery instance is nudged 1/6 unit per draw
                // directly away from the ball, the matrices are rebuilt, and the goal spins 0.2
                // per draw.
                if (ReachedGoal)
                {
                    Vector3 increment = new Vector3(0f, 0f, 0f);

                    poofParticles.SetCamera(mainCamera.View, mainCamera.Projection);
                    poofParticles.Draw(gt);
                    for (int category = 0; category < level.modelManager.StaticInstanceContainers.Count; category++)
                    {
                        for (int index = 0; index < level.modelManager.StaticInstanceContainers[category].Count; index++)
                        {
                            increment = Vector3.Normalize(position - level.modelManager.StaticInstanceContainers[category][index].Transform.Translation)/6f;
                            StaticInstance instance = level.modelManager.StaticInstanceContainers[category][index];
                            instance.Transform = instance.Transform * (Matrix.CreateTranslation(-increment));
                        }
                    }
                    level.modelManager.UpdateMatrices();
                    if (LevelGoal != null)
                    {
                        LevelGoal.YRot += 0.2f;
                        LevelGoal.UpdateWorldPosition();
                    }
                }

                if (IsBurning)
                {
                    smokeParticles.SetCamera(mainCamera.View, mainCamera.Projection);
                    fireParticles.SetCamera(mainCamera.View, mainCamera.Projection);

                    smokeParticles.SwapTexture("smoke");
                    smokeParticles.Draw(gt);
                    fireParticles.SwapTexture("fire");
                    fireParticles.Draw(gt);
                }
            }

            // A popped ball shows only its pop burst. It is purple when large, blue for Splitter1
            // when small, and red for the other splitter.
            if (IsPopped)
            {
                if (!IsSmall)
                {
                    popParticles.TintColour = Color.Purple;
                }
                else if (this == player.Splitter1)
                {
                    popParticles.TintColour = Color.Blue;
                }
                else
                {
                    popParticles.TintColour = Color.Red;
                }
                popParticles.SetCamera(mainCamera.View, mainCamera.Projection);
                popParticles.Draw(gt);
            }
        }

        /// <summary>
        /// Restores control, burn and pop flags, the hop flag, the timer, the texture and the
        /// large-size flag. It also marks the player as no longer split, but leaves whichever
        /// physics pair is active in place.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            level.Player.IsSplit = false;
            geom.CollisionResponseEnabled = true;
            CanControl = true;
            IsBurning = false;
            IsPopped = false;
            yowch = true;
            wait = 0;
            smokeParticles.ClearParticles();
            fireParticles.ClearParticles();
            texture = AssetManager.GetTexture("bigtiger");
            isSmall = false;
        }

        /// <summary>
        /// Drops any accumulated force and torque on the active body and zeroes its rotation.
        /// </summary>
        public void ClearProperties()
        {
            body.ClearForce();
            body.ClearTorque();
            body.Rotation = 0;
        }

    }
}
