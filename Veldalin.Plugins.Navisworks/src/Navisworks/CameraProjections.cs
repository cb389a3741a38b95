namespace Veldalin.Plugins.Navisworks
{
    /// <summary>
    /// Navisworks Camera Projection Options.
    /// </summary>
    public static class CameraProjections
    {
        /// <summary>
        /// Orthographic Camera Projection
        /// </summary>
        public const string Orthographic = "Orthographic";

        /// <summary>
        /// Perspective Camera Projection
        /// </summary>
        public const string Perspective = "Perspective";
    }
}
