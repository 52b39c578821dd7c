using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
	class Coin : FurryObject
	{
		public Coin( Level level, Vector3 position, string modelName, string textureName, 
							bool isStatic, bool isActive )
			: base( level, modelName, textureName, 1.0f, 1.0f, position, isActive, isStatic )
		{
			scale = 0.5f;
			mass = 0.1f;
			nrOfLayers = 30;
			// Turning off the collision response lets a splitter pass through the coin, while
			// OnCollision still fires so the coin can be counted.
			geom.CollisionResponseEnabled = false;
			geom.OnCollision += new FarseerGames.FarseerPhysics.Collisions.CollisionEventHandler( OnCollision );
			// Without gravity the coin stays where the level placed it.
			body.IgnoreGravity = true;
			UpdateWorldPosition();
		}

		protected virtual bool OnCollision( Geom geom1, Geom geom2, ContactList contactList )
		{
			level.Player.CoinsCollected += 1;
			Remove();

			return true;
		}
	}
}
