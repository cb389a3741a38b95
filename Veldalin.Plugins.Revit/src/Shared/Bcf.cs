/*
 * Maps the BCF camera, clipping plane and colour shapes to JSON through Newtonsoft attributes that
 * fix the snake_case names; optional values marked Ignore are left out when null instead of
 * written as null.
 */
using Newtonsoft.Json;

namespace Veldalin.Plugins;

/// <summary>A BCF camera: one of the two is set.</summary>
public sealed class BcfCamera
{
    /// <summary>
    /// With Ignore on both, the camera kind that is not used is omitted rather than serialized as
    /// null.
    /// </summary>
    [JsonProperty("orthogonal_camera", NullValueHandling = NullValueHandling.Ignore)]
    public BcfOrthogonalCamera OrthogonalCamera { get; set; }

    [JsonProperty("perspective_camera", NullValueHandling = NullValueHandling.Ignore)]
    public BcfPerspectiveCamera PerspectiveCamera { get; set; }
}

/// <summary>What the two BCF cameras share.</summary>
public abstract class BcfCameraBase
{
    [JsonProperty("camera_view_point")]
    public BcfCoordinate CameraViewPoint { get; set; }

    [JsonProperty("camera_direction")]
    public BcfCoordinate CameraDirection { get; set; }

    [JsonProperty("camera_up_vector")]
    public BcfCoordinate CameraUpVector { get; set; }

    /// <summary>
    /// Nullable, so an unset distance is left out of the JSON.
    /// </summary>
    [JsonProperty("target_distance", NullValueHandling = NullValueHandling.Ignore)]
    public double? TargetDistance { get; set; }

    [JsonProperty("unit", NullValueHandling = NullValueHandling.Ignore)]
    public string Unit { get; set; }
}

public sealed class BcfOrthogonalCamera : BcfCameraBase
{
    /// <summary>
    /// A non-nullable double without Ignore, so it is always written, as 0 when never set.
    /// </summary>
    [JsonProperty("view_to_world_scale")]
    public double ViewToWorldScale { get; set; }

    [JsonProperty("vertical_extent", NullValueHandling = NullValueHandling.Ignore)]
    public double? VerticalExtent { get; set; }
}

public sealed class BcfPerspectiveCamera : BcfCameraBase
{
    /// <summary>
    /// Always written like the scale above, as 0 when never set.
    /// </summary>
    [JsonProperty("field_of_view")]
    public double FieldOfView { get; set; }
}

public sealed class BcfClippingPlane
{
    [JsonProperty("location")]
    public BcfCoordinate Location { get; set; }

    [JsonProperty("direction")]
    public BcfCoordinate Direction { get; set; }

    /// <summary>The plane's offset along its direction, in <see cref="Unit"/>.</summary>
    [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
    public double Value { get; set; }

    [JsonProperty("unit", NullValueHandling = NullValueHandling.Ignore)]
    public string Unit { get; set; }
}

/// <summary>An RGBA colour, components 0..255.</summary>
public sealed class BcfColor
{
    [JsonProperty("r")] public double R { get; set; }
    [JsonProperty("g")] public double G { get; set; }
    [JsonProperty("b")] public double B { get; set; }
    /// <summary>
    /// Alpha stays fully opaque, 255, when the JSON has no "a".
    /// </summary>
    [JsonProperty("a")] public double A { get; set; } = 255;

    /// <summary>The colour as fractions 0..1, in the order r, g, b.</summary>
    public double[] ToDoubleArray() => new[] { R / 255, G / 255, B / 255 };
}
