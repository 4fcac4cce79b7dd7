namespace BrataRen.Framework.Logger
{
	public enum LogLevel
	{
		Debug = 0,
		Info = 1,
		Warning = 2,
		Error = 3,
		Critical = 4,
		Custom = 5
	}
}
