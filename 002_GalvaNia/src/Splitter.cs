#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;


#endregion

namespace GalvaNia
{
    /// <summary>
    /// The player's ball, which owns two physics body/geom pairs: a large one used while joined and
    /// a small one used while split. Only one pair is in the simulator at a time, and the inherited
    /// body and geom fields always point at the active pair.
    /// </summary>
    public class Splitter : GameObject
    {
        #region Constants
        public const float BigScale = 1f;
        public const float BigMass = 1f;
        public const float BigRadius = 2f;
        public const float BigMovement = 2.5f;
        public const float BigJumpForce = 50f;
        public const float BigMaxSpeed = 20f;

        public const float SmallScale = 0.7f;
        public const float SmallMass = 0.2f;
        public const float SmallRadius = 1f;
        public const float SmallMovement = 0.5f;
        public const float SmallJumpForce = 12.5f;
        public const float SmallMaxSpeed = 40f;
        #endregion
        #region Fields
        Player player;
     
        private PlayerIndex playerIndex;
        private int id;
        private bool m_onIce;

        public Vector2 CannonDir;
        bool isOnGround = false;
        bool isOnMovingPlatform = false;
        private Geom m_largeGeom;
        Geom m_smallGeom;
        Body m_smallBody;
        Body m_largeBody;

        #endregion
        #region Properties
        /// <summary>
        /// Casts the pad index to the int form the InputState queries take.
        /// </summary>
        int controllingPlayer
        {
            get { return (int)playerIndex; }
        }

        public float CannonRotation { get; set; }
        public bool IsInCannon { get; set; }
        public bool ReachedGoal { get; set; }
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

        public bool IsSmall
        {
            get { return isSmall; }
            set { isSmall = value; }
        }
        #endregion

        #region Fur Effect Code

        private Color _drawColour;


        // Displacement force
        private Vector3 displacement;

        // Fur texture
        private Texture2D furTexture;

        // Fur effect
        private Effect furEffect;

        // The number of layers we want to use to draw the model with fur
        private int nrOfLayers = 25;

        // The maximal length of the hair
        private float maxHairLength = 0.2f;

        //Density of the fur on the model. higher is more dense
        private float density = 0.1f;

        //Set the model used for the eyeballs
        private Model eyeBall;

        //World positions for the two eyeballs
        private Matrix leftEyeWorld;
        private Matrix rightEyeWorld;

        private bool isSmall;
        /// <summary>
        /// Filled by the most recent IsEncroachedFromVector call, so GetEncroachedData returns the
        /// hits of the last ray cast, or null before any cast.
        /// </summary>
        private List<GeomPointPair> m_EncroachList;
        /// <summary>
        /// Reused ray end point, kept as a field so the encroach checks allocate no new vector each
        /// call.
        /// </summary>
        Vector2 rayB = new Vector2();

        #endregion

        #region Constructor
        /// <summary>
        /// Builds both body pairs up front. The small pair is removed from the simulator right
        /// after it is set up, so only the large pair simulates until Split swaps them.
        /// </summary>
        public Splitter(Level level, string modelName, Vector3 position,
                        bool isStatic, bool isActive, int id)
                        : base(level, modelName, position, isActive, isStatic)
        {
            this.id = id;
            player = level.Player;
            this.CollisionCategory = CollisionCategory.Cat1;
            this.CollidesWith = CollisionCategory.Cat1;
            texture = AssetManager.GetTexture("bigtiger");
            furEffect = AssetManager.GetEffect("FurEffect");
            EyeModel = AssetManager.GetModel("spherehighPoly");
            furTexture = new Texture2D(level.ScreenManager.GraphicsDevice, 500, 500, 1,
                                       TextureUsage.None, SurfaceFormat.Color);

            radius = Splitter.BigRadius;
            mass = Splitter.BigMass;

            // Create circle body
            m_largeBody = BodyFactory.Instance.CreateCircleBody(level.PhysicsSimulator,
                                                        radius, mass);
            m_largeGeom = GeomFactory.Instance.CreateCircleGeom(level.PhysicsSimulator, m_largeBody, radius, 50);
            // Setup body properties
            m_largeBody.Position = new Vector2(position.X, position.Y);

            m_largeBody.IsStatic = isStatic;
            // Setup geometry properties
            m_largeGeom.Owner = this;
            m_largeGeom.RestitutionCoefficient = 0.05f;
            m_largeGeom.FrictionCoefficient = 0.1f;
            m_largeGeom.CollisionCategories = this.CollisionCategory;
            m_largeGeom.CollidesWith = this.CollidesWith;
            m_largeGeom.OnCollision += new CollisionEventHandler(OnCollision);


            //-----------------------------------------------------------
            radius = Splitter.BigRadius - 0.6f;
            mass = Splitter.SmallMass;

            // Create circle body
            m_smallBody = BodyFactory.Instance.CreateCircleBody(level.PhysicsSimulator,
                                                        radius, mass);
            m_smallGeom = GeomFactory.Instance.CreateCircleGeom(level.PhysicsSimulator, m_smallBody, radius, 100);

            // Setup geometry properties
            m_smallGeom.Owner = this;
            m_smallGeom.RestitutionCoefficient = 0.05f;
            m_smallGeom.FrictionCoefficient = 0.1f;
            m_smallGeom.CollisionCategories = this.CollisionCategory;
            m_smallGeom.CollidesWith = this.CollidesWith;
            m_smallGeom.OnCollision += new CollisionEventHandler(OnCollision);

            // Remove the geom and body from the physics simulator.
            level.PhysicsSimulator.Remove(m_smallGeom);
            level.PhysicsSimulator.Remove(m_smallBody);


            //-----------------------------------------------------------

            body = m_largeBody;
            geom = m_largeGeom;
            
            // The fur texture is filled once here and reused by every layer on every draw.
            FillFurTexture(furTexture, density);

            // Set the position of the splitter
            this.SetPosition(new Vector2(position.X, position.Y - 128));

            // Collision stays disabled through the intro drop, so the ball can pass through
            // geometry on the way in.
            geom.CollisionEnabled = false;

            ApplyImpulse(new Vector2(0f, 165f));
            isOnGround = true;

        }

        // Fill the texture we pass in with random values, this takes density into account to dispurse the hair more naturaly
        void FillFurTexture(Texture2D furTexture, float density)
        {
            int width = furTexture.Width;
            int height = furTexture.Height;

            int texelCount = width * height;

            Color[] data = new Color[texelCount];

            Random rnd = new Random();
            int i;
            for (i = 0; i < texelCount; i++)
                data[i] = Color.TransparentBlack;

            // If density * texel count is below nrOfLayers, texelsPerLayer is 0 and the division
            // in the loop throws.
            int totalTexelsToModify = (int)(density * texelCount);
            int texelsPerLayer = totalTexelsToModify / nrOfLayers;

            for (i = 0; i < totalTexelsToModify; i++)
            {
                int row = rnd.Next(height);
                int column = rnd.Next(width);
                int dataIndex = row * width + column;

                int layer = i / texelsPerLayer;

                float intensity = (float)layer / (float)nrOfLayers;
                // The square root skews intensities upward, so more texels reach the longer
                // layers.
                intensity = (float)Math.Sqrt(intensity);

                data[dataIndex] = new Color((byte)(intensity * 255), 0, 0, 255);

            }

            furTexture.SetData(data);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Casts a 5-unit ray downward from the centre. Any hit beyond the first, which is the ball
        /// itself, counts as ground. A large ball standing over an air lift cannot jump, so the
        /// lift alone carries it.
        /// </summary>
        public bool CanJump()
        {
            List<GeomPointPair> lineGpps = new List<GeomPointPair>();
            Vector2 lineCheckEnd = new Vector2(this.Position2D.X, this.Position2D.Y - 5);
            lineGpps = RayHelper.LineSegmentAllGeomsIntersect(this.Position2D, lineCheckEnd, level.PhysicsSimulator, false);
            if (lineGpps.Count > 1)
            {
                foreach(GeomPointPair gpp in lineGpps)
                {
                    if (!IsSmall)
                    {
                        if(gpp.Geom.Owner is AirLift)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses a shorter 2.5-unit ray than CanJump, so ice must lie directly beneath the ball. It
        /// also caches the result in m_onIce, which steering and spin read.
        /// </summary>
        public bool OnIce()
        {
            List<GeomPointPair> lineGpps = new List<GeomPointPair>();
            Vector2 lineCheckEnd = new Vector2(this.Position2D.X, this.Position2D.Y - 2.5f);
            lineGpps = RayHelper.LineSegmentAllGeomsIntersect(this.Position2D, lineCheckEnd, level.PhysicsSimulator, false);
            foreach (GeomPointPair gpp in lineGpps)
            {
                if (gpp.Geom.Owner is IceBlock)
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

        public bool IsEncroachedFromLeftRight()
        {
            if (IsEncroachedFromLeft() && IsEncroachedFromRight())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool IsEncroachedFromUpDown()
        {
            if (IsEncroachedFromAbove() && IsEncroachedFromBelow())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool IsEncroachedFromLeft()
        {
            if (IsEncroachedFromVector(-5f, 0f))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool IsEncroachedFromRight()
        {
            if (IsEncroachedFromVector(5f, 0f))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool IsEncroachedFromAbove()
        {
            if (IsEncroachedFromVector(0f, 5f))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool IsEncroachedFromBelow()
        {
            if (IsEncroachedFromVector(0f, -5f))
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// True when the ray of the given offset from the centre hits any geom other than the two
        /// halves' active geoms. The hit list is kept for GetEncroachedData.
        /// </summary>
        public bool IsEncroachedFromVector(float Xoffset, float Yoffset)
        {
            rayB.X = this.Position2D.X + Xoffset;
            rayB.Y = this.Position2D.Y + Yoffset;
            m_EncroachList = RayHelper.LineSegmentAllGeomsIntersect(this.Position2D, rayB, level.PhysicsSimulator, true);
            foreach (GeomPointPair gpp in m_EncroachList)
            {
                if ((gpp.Geom != level.Player.Splitter1.geom) && (gpp.Geom != level.Player.Splitter2.geom))
                {
                    return true;
                }
            }
            return false;
        }

        public override void Update(GameTime gameTime)
        {
            switch (level.CurrentState)
            {
                case LevelState.Intro:
                    base.Update(gameTime);
                    // Intro ends once the falling ball is back at its start height. Collision is
                    // then turned on and play begins.
                    if (this.position.Y >= startPosition.Y)
                    {
                        this.geom.OnCollision += new CollisionEventHandler(OnCollision);
                        geom.CollisionEnabled = true;
                        level.CurrentState = LevelState.InGame;
                    }
                    break;

                case LevelState.InGame:
                    // On ice the ball spins four times slower per unit of speed, so it looks like
                    // it slides.
                    if (!m_onIce)
                    {
                        rotation += body.LinearVelocity.X / 200f;
                    }
                    if (m_onIce)
                    {
                        rotation += body.LinearVelocity.X / 800f;
                    }
                    // Fast vertical movement (above 8 either way) makes the ball bouncy. Otherwise
                    // bounce is removed so it settles on landing.
                    if ((body.LinearVelocity.Y > 8f) || (body.LinearVelocity.Y < -8f))
                    {
                        geom.RestitutionCoefficient = 0.8f;
                    }
                    else
                    {
                        geom.RestitutionCoefficient = 0f;
                    }
                    // Snaps slow motion to rest: below 1 while joined, and below 0.5 while split.
                    // This stops endless creeping.
                    if (body.LinearVelocity.Length() < 1f && !level.Player.IsSplit)
                    {
                        body.LinearVelocity = Vector2.Zero;
                    }
                    else if (body.LinearVelocity.Length() < 0.5)
                    {
                        body.LinearVelocity = Vector2.Zero;
                    }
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
                    base.Update(gameTime);
                    break;
                case LevelState.Finish:
                    // At the finish the ball is launched upward, and this caps it at height 100.
                    if(body.Position.Y>=100)
                    {
                        SetPosition(new Vector2(body.Position.X, 100));
                    }
                    base.Update(gameTime);
                    break;
            }

            // Eye matrices follow the ball's world transform. The offsets are smaller for the
            // small form to match its smaller body.
            if (!isSmall)
            {
                rightEyeWorld = Matrix.CreateScale(0.25f) * world *
               Matrix.CreateTranslation(0.4f, 1.2f, 2f);
                leftEyeWorld = Matrix.CreateScale(0.25f) * world *
                    Matrix.CreateTranslation(-0.4f, 1.2f, 2f);
            }
            else
            {
                rightEyeWorld = Matrix.CreateScale(0.3f) * world *
                       Matrix.CreateTranslation(Splitter.SmallMass, 0.8f, 2f);
                leftEyeWorld = Matrix.CreateScale(0.3f) * world *
                    Matrix.CreateTranslation(-0.2f, 0.8f, 2f);
            }

        }

        /// <summary>
        /// Swaps to the small body at the given position with zero velocity. The order matters: the
        /// large pair leaves the simulator before the small pair is added, so the two never
        /// collide.
        /// </summary>
        public void Split(Vector2 position)
        {

            this.position = new Vector3(position, 0f);
            LargeGeom.CollisionEnabled = false;
            SmallGeom.CollisionEnabled = true;
            m_smallBody.LinearVelocity = Vector2.Zero;
            m_smallBody.Position = position;
            m_largeBody.Enabled = false;
            level.PhysicsSimulator.Remove(m_largeGeom);
            level.PhysicsSimulator.Remove(m_largeBody);
            level.PhysicsSimulator.Add(m_smallBody);
            level.PhysicsSimulator.Add(m_smallGeom);
            body = m_smallBody;
            geom = m_smallGeom;
            Scale = 0.6f;
            // Group 1 stops the two halves from colliding with each other, provided both are split
            // into the same group.
            geom.CollisionGroup = 1;
        }

        /// <summary>
        /// Reverse of Split. The large body takes over at the current position with zero velocity.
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
            Scale = Splitter.BigScale;
        }

        // A function that will get called when collision event occurs. See above for the event bindings
        public bool OnCollision(Geom g1, Geom g2, ContactList contactList)
        {
            isOnGround = true;
            return true;
        }

        /// <summary>
        /// A zero velocity means the ball has left the platform. Any other velocity moves it
        /// directly, outside the physics step.
        /// </summary>
        public void MoveOnMovingPlatform(Vector2 velocity)
        {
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

        public void ApplyImpulse(Vector2 impulse)
        {
            this.body.ApplyImpulse(ref impulse);
        }

        public void Finish()
        {
            geom.CollisionResponseEnabled = false;
            // Turns off collision response before the upward launch, so the ball flies through
            // level geometry to the finish.
            ApplyImpulse(new Vector2(0, 1000f));
        }


        #endregion

        #region Input Handling
        /// <summary>
        /// Handles input for the joined splitter, controlled by both thumbsticks.
        /// </summary>
        public void HandleInput(InputState input)
        {
            // Both sticks add together, so the joined ball moves at up to twice the strength of a
            // single stick.
            float movement = input.GetLeftThumbStick(controllingPlayer).X + input.GetRightThumbStick(controllingPlayer).X;
            Vector2 impulse = Vector2.Zero;
            if (!m_onIce)
            {
                impulse.X = BigMovement * movement;
            }
            else
            {
                impulse.X = BigMovement * movement * 0.25f;
            }

            // Zoom in and out camera control
            if (input.IsButtonPressed(Buttons.RightStick, controllingPlayer))
            {
                if (level.CameraType == CameraType.Zoom)
                {
                    level.CameraType = CameraType.PlayerZoom;
                }
                else if (level.CameraType == CameraType.PlayerZoom)
                {
                    level.CameraType = CameraType.Player;
                }
            }

            if (!IsInCannon)
            {
                if (input.IsLeftTriggerPressed(controllingPlayer) ||
                    input.IsRightTriggerPressed(controllingPlayer) ||
                    input.IsButtonPressed(Buttons.LeftShoulder, controllingPlayer) ||
                    input.IsButtonPressed(Buttons.RightShoulder, controllingPlayer))
                {
                    // Handle jump button pressed and the player is on the ground
                    if (this.CanJump())
                    {
                        // Vertical speed is zeroed before the jump, so every jump reaches the same
                        // height whether the ball was falling or rising.
                        geom.body.LinearVelocity.Y = 0;
                        Jump(BigJumpForce); // Perform a jump
                    }
                }
                body.ApplyImpulse(impulse);
                // Left speed is capped at 20 as a literal, right speed at BigMaxSpeed.
                body.LinearVelocity.X = MathHelper.Clamp(body.LinearVelocity.X, -20.0f, Splitter.BigMaxSpeed);
            }
            else
            {
                // In a cannon the stick aims the barrel instead of rolling the ball. The ball's
                // spin is tied to the aim.
                CannonRotation -= input.GetLeftThumbStick(controllingPlayer).X / 100;
                rotation = -CannonRotation;

                if (input.IsLeftTriggerPressed(controllingPlayer))
                {
                    Vector2 fireDir = CannonDir;
                    // Fires along CannonDir scaled by 150, with bounce removed for the flight.
                    fireDir *= 150;
                    geom.RestitutionCoefficient = 0;
                    body.ApplyImpulse(fireDir);
                    IsInCannon = false;
                }
            }
            // Clears the cannon flag every frame, so the cannon must set it again each frame to
            // keep holding the ball.
            IsInCannon = false;
        }


        /// <summary>
        /// Handles input for the left half, controlled by the left thumbstick.
        /// </summary>
        public void HandleInputLeft(InputState input)
        {
            float movement = input.GetLeftThumbStick(controllingPlayer).X;
            Vector2 impulse = Vector2.Zero;
            if (!m_onIce)
            {
                impulse.X = Splitter.SmallMovement * movement;
            }
            else
            {
                impulse.X = Splitter.SmallMovement * movement * 0.25f;
            }
            impulse.X = MathHelper.Clamp(impulse.X, -40.0f, Splitter.SmallMaxSpeed);
            if (!IsInCannon)
            {
                if (input.IsLeftTriggerPressed(controllingPlayer) ||
                    input.IsButtonPressed(Buttons.LeftShoulder, controllingPlayer))
                {
                    // Handle jump button pressed and the player is on the ground
                    if (this.CanJump())
                    {
                        geom.body.LinearVelocity.Y = 0;
                        Jump(SmallJumpForce); // Perform a jump
                    }
                }
                body.ApplyImpulse(impulse);
                body.LinearVelocity.X = MathHelper.Clamp(body.LinearVelocity.X, -40.0f, Splitter.SmallMaxSpeed);
            }
            else
            {
                // Scales the raw stick value by 8000.
                CannonRotation = (8000 * input.GetLeftThumbStick(controllingPlayer).X);
                if (input.IsLeftTriggerPressed(controllingPlayer))
                {
                    body.ApplyImpulse(new Vector2(10, 200));
                    IsInCannon = false;
                }
            }
            IsInCannon = false;
        }

        /// <summary>
        /// Handles input for the right half, controlled by the right thumbstick.
        /// </summary>
        public void HandleInputRight(InputState input)
        {
            float movement = input.GetRightThumbStick(controllingPlayer).X;
            Vector2 impulse = Vector2.Zero;
            if (!m_onIce)
            {
                impulse.X = Splitter.SmallMovement * movement;
            }
            else
            {
                impulse.X = Splitter.SmallMovement * movement * 0.25f;
            }
            impulse.X = MathHelper.Clamp(impulse.X, -40.0f, Splitter.SmallMaxSpeed);
            if (!IsInCannon)
            {
                if (input.IsRightTriggerPressed(controllingPlayer) ||
                    input.IsButtonPressed(Buttons.RightShoulder, controllingPlayer))
                {
                    // Handle jump button pressed and the player is on the ground
                    if (this.CanJump())
                    {
                        geom.body.LinearVelocity.Y = 0;
                        Jump(SmallJumpForce); // Perform a jump
                    }
                }
                body.ApplyImpulse(impulse);
                body.LinearVelocity.X = MathHelper.Clamp(body.LinearVelocity.X, -40.0f, Splitter.SmallMaxSpeed);
            }
        }

        /// <summary>
        /// Does nothing unless a collision has set isOnGround.
        /// </summary>
        protected void Jump(float force)
        {
            if (isOnGround)
            {
                body.ApplyImpulse(new Vector2(0f, force));
            }
        }

        #endregion

        #region Draw
        public override void Draw()
        {
            if (this.IsActive)
            {
                Camera camera = level.Camera;

                // Copy any parent transforms.
                Matrix[] transforms = new Matrix[model.Bones.Count];
                model.CopyAbsoluteBoneTransformsTo(transforms);

                // Draw the splitter
                
                displacement = Vector3.Multiply(displacement, 2f);

                // Set the appropriate effect paramaters
                furEffect.Parameters["Displacement"].SetValue(displacement);
                furEffect.Parameters["MaxHairLength"].SetValue(maxHairLength);
                furEffect.Parameters["FurTexture"].SetValue(furTexture);
                furEffect.Parameters["View"].SetValue(camera.View);
                furEffect.Parameters["Projection"].SetValue(camera.Projection);
                furEffect.Parameters["MaxHairLength"].SetValue(maxHairLength);
                furEffect.Parameters["FurTexture"].SetValue(furTexture);
                furEffect.Parameters["Texture"].SetValue(texture);
                // The colour channels are passed as raw byte values from 0 to 255, not normalised.
                Vector4 ColourOffset = new Vector4((float)_drawColour.R, (float)_drawColour.G, (float)_drawColour.B, (float)_drawColour.A);
                furEffect.Parameters["ColourOffset"].SetValue(ColourOffset);
                furEffect.Begin();
                // Redraws the whole model once per layer. Each pass is shell-offset by
                // CurrentLayer, which runs from 0 up to (n-1)/n.
                for (int i = 0; i < nrOfLayers; i++)
                {
                    furEffect.Parameters["CurrentLayer"].SetValue((float)i / (float)nrOfLayers);
                    furEffect.CommitChanges();

                    // Begins the current pass
                    furEffect.CurrentTechnique.Passes[0].Begin();

                    DrawModelGeometry(transforms, furEffect , Global.Graphics);

                    // End the current pass
                    furEffect.CurrentTechnique.Passes[0].End();

                 
                }
                furEffect.End();
            }
        }
        #endregion

        public override void Reset()
        {
            base.Reset();
            // Reset marks the player as joined and turns collision response back on, since Finish
            // had disabled it.
            level.Player.IsSplit = false;
            geom.CollisionResponseEnabled = true;
        }

        public void ClearProperties()
        {
            body.ClearForce();
            body.ClearTorque();
            body.Rotation = 0.0f;
        }
    }
}
