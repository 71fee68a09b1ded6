namespace Snippets
{
	/// <summary>
	/// Error state type; Particle.cs only names it in a using alias.
	/// </summary>
	public enum kErrorState
	{
	}
}
