using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
	class Checkpoint : GameObject
	{
		protected bool hasReached;
		protected Geom[] geoms;

		//Textures
		protected Texture2D reachedTexture;
		protected Texture2D originalTexture;

		public bool HasReached { get { return hasReached; } set { hasReached = value; } }

		public Checkpoint( Level level, Vector3 position, string modelName, string textureName, bool isActive, bool isStatic )
			: base( level, modelName, textureName, position, isActive, isStatic )
		{
			// The texture and model are loaded before Load and UpdateWorldPosition use them.
			texture = AssetManager.GetTexture( textureName );
			model = AssetManager.GetModel( modelName );

			Load();
			UpdateWorldPosition();

			originalTexture = texture;
			reachedTexture = AssetManager.GetTexture( "Goal" );
		}

		void Load()
		{
			width = 4;
			height = 4;
			mass = 1000;

			//Create rectangle body
			body = BodyFactory.Instance.CreateRectangleBody( level.PhysicsSimulator, width, height, mass );
			body.Position = startPosition;
			body.IgnoreGravity = true;
			body.IsStatic = true;

			//Create geoms
			geoms = new Geom[3];
			// One static body carries two 2x4 posts at x -3 and 3 and a 4x1 bar at y -2.
			geoms[0] = GeomFactory.Instance.CreateRectangleGeom( level.PhysicsSimulator, body, 2, 4, new Vector2( -3, 0 ), 0 );
			geoms[1] = GeomFactory.Instance.CreateRectangleGeom( level.PhysicsSimulator, body, 4, 1, new Vector2(0, -2 ), 0 );
			geoms[2] = GeomFactory.Instance.CreateRectangleGeom( level.PhysicsSimulator, body, 2, 4, new Vector2( 3, 0 ), 0 );
			
			//Set properties of geoms
			foreach( Geom geom in geoms )
			{
				geom.RestitutionCoefficient = 0.0f;
				geom.FrictionCoefficient = 0.0f;
			}

			UpdateWorldPosition();
			// Only the bar triggers the checkpoint, so touching a post does nothing.
			geoms[1].OnCollision += new CollisionEventHandler( OnCollision );
		}

		protected virtual bool OnCollision( Geom geom1, Geom geom2, ContactList contactList )
		{
			if( IsColliding( geom1, geom2 ) )
			{ 
				texture = reachedTexture;
				// The respawn point moves here, and touching the bar again sets it again.
				level.Player.StartPosition = position;
				hasReached = true;
			}
			return true;
		}
	}
}
