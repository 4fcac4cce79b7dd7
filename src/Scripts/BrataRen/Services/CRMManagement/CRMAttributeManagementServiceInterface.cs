using SimpleJSON;

namespace BrataRen.MergeDragons
{
	public interface ICRMAttributeManagementService: BrataRen.Framework.Services.IService
	{
		void SetAttribute(string key, string value);
	}
}
