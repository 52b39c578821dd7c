/*
 * Coins are small, light pickups that ignore gravity and let other bodies pass through. On a
 * collision they add one to the level player's coin count and remove themselves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;
namespace GalvaNia
{
    /// <summary>
    /// Coins
    /// </summary>
    class Coin : FurryObject
    {

        public Coin(Level level, Vector3 position, string modelName,
                    string textureName, bool isStatic, bool isActive)
            : base(level, modelName, textureName, 1f,1,position, isActive, isStatic)
        {
            scale = 0.5f;
            mass = .1f;
            nrOfLayers = 30; // less layers for brushes

            // With collision response off, the geom still reports contacts to OnCollision, but
            // bodies are not pushed apart, so the player passes through the coin.
            geom.CollisionResponseEnabled = false;
            geom.OnCollision += OnCollision;
            body.IgnoreGravity = true;
            // set the world matrix for drawing
            UpdateWorldPosition();

        }
        
        protected virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Reads the count through level.Player, so the coin needs a level whose Player is set.
            level.Player.CoinsCollected += 1;
            Remove();
            return true;
        }
    }
}
