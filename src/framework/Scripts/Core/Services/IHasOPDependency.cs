namespace BrataRen.Framework.Services
{
	/// <summary>
	/// A service that reports to an optional provider service (for example the analytics service) once it is registered.
	/// </summary>
	public interface IHasOPDependency<T>
	{
		void RegisterProvider(T provider);
	}
}
