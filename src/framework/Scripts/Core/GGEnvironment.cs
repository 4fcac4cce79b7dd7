namespace BrataRen.Framework.Core {
	/// <summary>
	/// The backend environment the app talks to. The services' code spells the same environment in several ways
	/// (PRODUCTION / PROD / Production, ...); the spellings share one value.
	/// </summary>
	public enum GGEnvironment {
		PRODUCTION = 0,
		PROD = PRODUCTION,
		Production = PRODUCTION,
		DEVELOPMENT = 1,
		DEV = DEVELOPMENT,
		Development = DEVELOPMENT,
		STAGING = 2,
		Staging = STAGING,
		HOMOLOG = STAGING,
		TEST = 3
	}
}
