namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// Bit flags for SetConfigFromContext; combine with |, e.g. Required | Nullable is 3.
    /// </summary>
    public static class ConfigOptions
    {
        public static readonly int None = 0;
        public static readonly int Required = 1 << 0;   // Required config - adapter won't start until this config has been set
        public static readonly int Nullable = 1 << 1;   // Nullable config - adapter will check if this field exists on the context but will start regardless of the result
    }
}
