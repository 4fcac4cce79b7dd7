namespace BrataRen.Framework.Core {
	public enum GGPlatform {
		UNKNOWN = 0,
		ANDROID = 1,
		IOS = 2,
		AMAZON = 3
	}
}
