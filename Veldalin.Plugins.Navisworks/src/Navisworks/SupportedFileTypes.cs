namespace Veldalin.Plugins.Navisworks
{
    /// <summary>The Navisworks file extensions the plug-in saves to, upper case with the dot.</summary>
    internal static class SupportedFileTypes
    {
        public const string TYPE_DWF = ".DWF";
        public const string TYPE_NWD = ".NWD";
        public const string TYPE_NWF = ".NWF";
    }
}
