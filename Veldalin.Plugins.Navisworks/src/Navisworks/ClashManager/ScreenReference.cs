namespace Veldalin.Plugins.Navisworks.ClashManager
{
    /// <summary>
    /// Screen Reference options.
    /// </summary>
    public enum ScreenReference
    {
        /// <summary>
        /// Integer values follow declaration order from 0, so reordering members changes them.
        /// </summary>
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        CenterOnPoint
    }
}
