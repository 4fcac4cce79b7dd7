namespace BrataRen.Framework.Core {
	public static class GGRESTConsts {
		public delegate void InternalAPIErrorHandler(GGRESTErrorResponse i_errorResponse, string i_rawResponse);
	}
}
