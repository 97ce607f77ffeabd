/// <summary>
/// Bundle扩展
/// </summary>
namespace XXEngine
{
    public static class BundleExtension
    {
        /// <summary>
        /// Extension strings for bundle files, each including the leading dot.
        /// </summary>
        public const string ld   = ".ld";
        public const string u3d  = ".u3d";
    }
}
