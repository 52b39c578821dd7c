using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
    /// <summary>
    /// This class is responsible for allowing player respawns. Was thinking of renaming to "respawner".
    /// </summary>
    class Checkpoint : GameObject
    {
        /// <summary>
        /// Once set, nothing shown clears this flag.
        /// </summary>
        protected bool hasReached = false;		// If this checkpoint has been triggered by either player
        public bool HasReached					// Accessor method since we're keeping this respawner for one level.
        {
            get { return this.hasReached; }
            set { this.hasReached = value; }
        }

        /// <summary>
        /// Two side walls and one top bar. Only the bar triggers the respawn.
        /// </summary>
        protected Geom[] geoms;					// The three geoms making up this respawn point
        protected Texture2D reachedTexture;		// The texture to draw when this checkpoint is active
        protected Texture2D originalTexture;	// The texture to draw when this checkpoint isn't actuve

        /// <summary>
        /// Constructor for the Checkpoint class.
        /// </summary>
        public Checkpoint(Level level, Vector3 position, string modelName, string textureName, bool isActive, bool isStatic)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            texture = AssetManager.GetTexture(textureName);
            model = AssetManager.GetModel(modelName);
            this.Load();
            this.UpdateWorldPosition();
            // Saved after the constructor has assigned the texture, so the checkpoint keeps its
            // starting look.
            originalTexture = texture;

            reachedTexture = AssetManager.GetTexture("Goal");
        }

        /// <summary>
        /// Loads the respawner and its geoms.
        /// </summary>
        private void Load()
        {
            width = 4;
            height = 4;
            mass = 1000;
            body = BodyFactory.Instance.CreateRectangleBody(level.PhysicsSimulator, width, height, mass);
            // Uses the position given to the base constructor.
            body.Position = this.startPosition;
            body.IgnoreGravity = true;
            body.IsStatic = true;

            geoms = new Geom[3];

            // Side walls are 2 by 4 at x = -3 and x = +3. The bar is 4 by 1 at y = -2.
            geoms[0] = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, 2, 4, new Vector2(-3, 0), 0);
            geoms[1] = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, 4, 1, new Vector2(0, -2), 0);
            geoms[2] = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, 2, 4, new Vector2(3, 0), 0);

            foreach (Geom geom in geoms)
            {	// Make geoms bounce less and have no friction.
                // Zero restitution and friction, so a splitter neither bounces off the frame nor
                // sticks to it.
                geom.RestitutionCoefficient = 0;
                geom.FrictionCoefficient = 0;
            }

            UpdateWorldPosition();

            // Only the top bar raises the event, so touching a side wall does not set a respawn.
            geoms[1].OnCollision += new CollisionEventHandler(OnCollision);
        }

        /// <summary>
        /// Handles a collision with the respawner.
        /// </summary>
        /// <param name="geom1">Geometry one, used so we know which geom collided with the player.</param>
        /// <param name="geom2">Geometry two, used in the same way geom1 is.</param>
        /// <param name="contactList">Contacts between the player and the geoms.</param>
        /// <returns>Since this just does an event, return true to return out of it.</returns>
        protected virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (IsColliding(geom1, geom2))
            {
                texture = reachedTexture;
                // From now on, Player.Reset respawns here.
                level.Player.StartPosition = position;
                hasReached = true;
            }

            // Returning true keeps the normal physics response for this contact.
            return true;
        }
    }
}
