/*
 * BCF viewpoint markup shapes used for JSON exchange through Newtonsoft and exposed to COM with
 * auto-dual class interfaces. Opt-in member serialization means only properties marked with
 * JsonProperty are read or written, under their snake_case names. BcfMarkup groups arrows,
 * ellipses, lines and text, and each of these carries a colour and two-dimensional BcfPoint
 * coordinates.
 */
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace Veldalin.Plugins;

/// <summary>
/// Any of the four collections can be null when its key is missing from the JSON, because nothing
/// here initializes them.
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
[JsonObject(MemberSerialization.OptIn)]
public class BcfMarkup
{
    [JsonProperty("arrows")]
    public IEnumerable<BcfArrowMarkup> Arrows { get; set; }

    [JsonProperty("ellipses")]
    public IEnumerable<BcfEllipseMarkup> Ellipses { get; set; }

    [JsonProperty("lines")]
    public IEnumerable<BcfLineMarkup> Lines { get; set; }

    [JsonProperty("text")]
    public IEnumerable<BcfTextMarkup> Text { get; set; }
}

[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
[JsonObject(MemberSerialization.OptIn)]
public class BcfArrowMarkup
{
    [JsonProperty("color")]
    public BcfColor Color { get; set; }

    [JsonProperty("end_point")]
    public BcfPoint EndPoint { get; set; }

    [JsonProperty("start_point")]
    public BcfPoint StartPoint { get; set; }

    [JsonProperty("thickness")]
    public int Thickness { get; set; }
}

[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
[JsonObject(MemberSerialization.OptIn)]
public class BcfEllipseMarkup
{
    [JsonProperty("color")]
    public BcfColor Color { get; set; }

    [JsonProperty("max_point")]
    public BcfPoint MaxPoint { get; set; }

    [JsonProperty("min_point")]
    public BcfPoint MinPoint { get; set; }

    [JsonProperty("thickness")]
    public int Thickness { get; set; }
}

[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
[JsonObject(MemberSerialization.OptIn)]
public class BcfLineMarkup
{
    [JsonProperty("color")]
    public BcfColor Color { get; set; }

    [JsonProperty("end_point")]
    public BcfPoint EndPoint { get; set; }

    [JsonProperty("start_point")]
    public BcfPoint StartPoint { get; set; }

    [JsonProperty("thickness")]
    public int Thickness { get; set; }
}

[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
[JsonObject(MemberSerialization.OptIn)]
public class BcfTextMarkup
{
    [JsonProperty("color")]
    public BcfColor Color { get; set; }

    [JsonProperty("origin")]
    public BcfPoint Origin { get; set; }

    [JsonProperty("text")]
    public string Text { get; set; }
}

[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
[JsonObject(MemberSerialization.OptIn)]
public class BcfPoint
{
    /// <summary>
    /// A public parameterless constructor lets Newtonsoft create the object during deserialization
    /// and lets COM clients create it.
    /// </summary>
    public BcfPoint() { }

    public BcfPoint(double x, double y)
    {
        X = x;
        Y = y;
    }

    [JsonProperty("x")]
    public double X { get; set; }

    [JsonProperty("y")]
    public double Y { get; set; }

    public double[] ToDoubleArray()
    {
        return new[] { X, Y };
    }

    /// <summary>
    /// Convert.ToInt32 rounds halves to even, so (2.5, 3.5) becomes [2, 4]. A coordinate outside
    /// the int range throws OverflowException.
    /// </summary>
    public int[] ToIntegerArray()
    {
        return new[] { Convert.ToInt32(X), Convert.ToInt32(Y) };
    }

    /// <summary>
    /// This one shared instance has settable X and Y, so a write to it is seen everywhere Empty is
    /// used.
    /// </summary>
    public static readonly BcfPoint Empty = new(0, 0);

    /// <summary>
    /// A null point converts to a null array instead of throwing; (1.5, 2) converts to [1.5, 2].
    /// </summary>
    public static implicit operator double[](BcfPoint point) => point?.ToDoubleArray();
}
