namespace BrataRen.Framework.Core {
	public enum Language {
		EN = 0,
		DE = 1,
		ES = 2,
		FR = 3,
		IT = 4,
		PT_BR = 5,
		RU = 6,
		TR = 7
	}
}
