
/*
 * Service contract for setting a single string attribute under a string key.
 */
namespace BrataRen.MergeDragons
{
	public interface ICRMAttributeManagementService: global::BrataRen.Framework.Services.IService
	{
		void SetAttribute(string key, string value);
	}
}
