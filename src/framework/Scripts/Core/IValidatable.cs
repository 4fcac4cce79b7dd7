namespace BrataRen.Framework.Core {
	/// <summary>
	/// Data that can tell whether it is complete enough to be used (requests, responses, configs).
	/// </summary>
	public interface IValidatable {
		bool Validate();
	}
}
