namespace Snippets
{
	/// <summary>
	/// The material ID is looked up through DorrarenModel.getMaterialByID.
	/// </summary>
	public class DorrarenMaterial
	{
		/// <summary>
		/// The assimp internal material ID
		/// </summary>
		public int ID;

		/// <summary>
		/// A name for the material
		/// </summary>
		public string materialName;

		/// <summary>
		/// The texture inside the model file
		/// </summary>
		public string textureFileName;

		/// <summary>
		/// The (possibly overriden or mapped) texture name to load
		/// </summary>
		public string contentFileName;
	}
}
