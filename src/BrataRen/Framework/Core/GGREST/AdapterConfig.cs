/*
 * Holds the settings a REST call needs: module name, SDK version, base URL, logger, HTTP adapter
 * and SharedS. Validate passes only when every string is non-empty and both objects are set.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Core.GGREST {
	public class AdapterConfig : IValidatable {
		public string ServiceModuleName;
		public string SDKVersion;
		public string URL;
		public LogWriter Logger;
		public IHttpAdapter HttpAdapter;
		public string SharedS;

		public bool Validate() => (!string.IsNullOrEmpty(ServiceModuleName) && !string.IsNullOrEmpty(SDKVersion) && !string.IsNullOrEmpty(URL)
			&& Logger != null && HttpAdapter != null && !string.IsNullOrEmpty(SharedS));
	}
}
