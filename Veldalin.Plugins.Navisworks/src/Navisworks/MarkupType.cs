/*
 * Lists five redline markups: arrow, collection, ellipse, line, text.
 */
namespace Veldalin.Plugins.Navisworks
{
    public enum MarkupType
    {
        RedlineArrow,

        RedlineCollection,

        RedlineEllipse,

        RedlineLine,

        RedlineText
    }
}
