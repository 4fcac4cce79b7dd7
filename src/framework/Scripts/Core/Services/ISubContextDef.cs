namespace BrataRen.Framework.Services
{
	/// <summary>
	/// The context definition of a service: Init puts the service's defaults into the Context,
	/// Validate checks that the Context holds what the service needs (the reason says what is missing).
	/// </summary>
	public interface ISubContextDef
	{
		void Init();
		bool Validate(out string i_reason);
	}
}
