namespace BrataRen.Framework.Services
{
	/// <summary>
	/// Marks a service that hands its data on to the providers registered with it (see IHasOPDependency).
	/// </summary>
	public interface IProvider
	{
	}
}
