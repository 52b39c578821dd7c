namespace GalvaNia
{
	public class IceBlock : Platform
	{
		public IceBlock( Level level, TileCollision collision, 
								Microsoft.Xna.Framework.Vector3 position, string modelName, string textureName, 
								bool isActive, bool isStatic )
			: base( level, collision, position, modelName, textureName, isActive, isStatic )
		{
			// Friction close to zero makes the splitters slide across ice instead of gripping it.
			geom.FrictionCoefficient = 0.001f;
		}
	}
}
