/*
 * A gravity-free 4x4 physics block that burns the player's splitter halves on contact. Its
 * geometry's collision event runs OnCollision, which checks Splitter1 before Splitter2 and takes
 * control from both halves. Only on the first burn does it play the death sound and point the
 * camera at the burning half.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;


namespace GalvaNia
{
    class Lava : GameObject
    {
        public Lava(Level level, Vector3 position, string modelName, string textureName, bool isActive,
            bool isStatic)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            texture = AssetManager.GetTexture(textureName);
            model = AssetManager.GetModel(modelName);
            width = 4.0f;
            height = 4.0f;

            CreateRectangleBody(width, height, 1, 1);
            // Restitution 0 stops bodies from bouncing off the lava.
            geom.RestitutionCoefficient = 0.0f;
            geom.OnCollision += new CollisionEventHandler(OnCollision);

            body.IgnoreGravity = true;

            world = Matrix.Identity;
            // The render matrix holds only the spawn position; nothing in this class updates it
            // from the physics body.
            world.Translation = position;

        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        #region Collision
        protected virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {

            // Contact is tested with IsColliding on each half's geometry, not with the geom1 and
            // geom2 arguments. An inactive half is passed over, and the else-if handles at most
            // one half per event.
            if (IsColliding(level.Player.Splitter1.Geom) && level.Player.Splitter1.IsActive == true)
            {
                level.Player.Splitter1.CanControl = false;
                level.Player.Splitter2.CanControl = false;
                // Sound and camera change happen only while neither half is burning yet, so later
                // contacts do not replay them.
                if (level.Player.Splitter2.IsBurning == false && level.Player.Splitter1.IsBurning == false)
                {
                    Sound.Play("lavaDeath");
                    
                    level.CameraType = CameraType.PlayerZoom;
                    level.Camera.LookAt = level.Player.Splitter1.Position;

                }
                level.Player.Splitter1.IsBurning = true;
            }
            else if (IsColliding(level.Player.Splitter2.Geom) && level.Player.Splitter2.IsActive == true)
            {
                level.Player.Splitter2.CanControl = false;
                level.Player.Splitter1.CanControl = false;
                if (level.Player.Splitter1.IsBurning == false && level.Player.Splitter2.IsBurning == false)

                {
                    Sound.Play("lavaDeath");
                    // The second half uses the SplitterRight camera instead of PlayerZoom.
                    level.CameraType = CameraType.SplitterRight;
                    level.Camera.LookAt = level.Player.Splitter2.Position;
                }
                level.Player.Splitter2.IsBurning = true;
            }

            
            
            

            // Returning true lets the physics engine resolve the contact as usual.
            return true;
        }
        #endregion

        public override void Draw()
        {
            base.Draw();
        }
    }
}
