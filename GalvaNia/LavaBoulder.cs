/*
 * A boulder whose contact burns a splitter. On any collision it checks whether Splitter1, and
 * failing that Splitter2, is active and overlapping it. If one is, control is taken from both
 * splitters and that splitter is marked burning. None of this happens once Splitter1 has reached
 * the goal.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

#endregion
namespace GalvaNia
{
    class LavaBoulder : Boulder
    {

        public LavaBoulder(Level level, string modelName, Vector3 position, string textureName)
            : base(level, modelName, position, textureName)
        {
            Scale = 4f;
            mass = 20;
            texture = AssetManager.GetTexture(textureName);

            geom.RestitutionCoefficient = 0.5f;
            geom.FrictionCoefficient = 0.5f;

            geom.OnCollision += OnCollision;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        protected virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            // The checks below use IsColliding against the splitters and do not look at geom2, so
            // any contact on the boulder can start the test.
            if (!level.Player.Splitter1.ReachedGoal)
            {
                if (IsColliding(level.Player.Splitter1.Geom) && level.Player.Splitter1.IsActive)
                {
                    level.Player.Splitter1.CanControl = false;
                    level.Player.Splitter2.CanControl = false;
                    // This is checked before IsBurning is set, so the death sound and the camera
                    // change happen only for the first burn, even though contacts keep arriving
                    // every step.
                    if (!level.Player.Splitter2.IsBurning && !level.Player.Splitter1.IsBurning)
                    {
                        Sound.Play(@"lavaDeath");
                        level.CameraType = CameraType.PlayerZoom;
                        level.Camera.LookAt = level.Player.Splitter1.Position;
                    }
                    level.Player.Splitter1.IsBurning = true;
                }

                else if (IsColliding(level.Player.Splitter2.Geom) && level.Player.Splitter2.IsActive)
                {
                    level.Player.Splitter2.CanControl = false;
                    level.Player.Splitter1.CanControl = false;
                    if (!level.Player.Splitter1.IsBurning && !level.Player.Splitter2.IsBurning)
                    {
                        Sound.Play(@"lavaDeath");
                        level.CameraType = CameraType.SplitterRight;
                        level.Camera.LookAt = level.Player.Splitter2.Position;
                    }
                    level.Player.Splitter2.IsBurning = true;
                }
            }
            return true;
        }

    }
}
