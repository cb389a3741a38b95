/*
 * JSON model of a camera description that its two methods convert into BCF orthographic or
 * perspective cameras. Opt-in serialization covers only properties marked JsonProperty and omits
 * null ones, such as unset arrays; the numeric properties are always written. Both conversions
 * read ViewDirection, UpDirection, Position and TargetDistance, so these must be set before either
 * is called.
 */
using Autodesk.Navisworks.Api;
using Newtonsoft.Json;
using System;

namespace Veldalin.Plugins.Navisworks
{
    [JsonObject(MemberSerialization.OptIn, ItemNullValueHandling = NullValueHandling.Ignore)]
    public class AutodeskCamera
    {
        [JsonProperty("Type")]
        public string Type { get; set; }

        [JsonProperty("Version")]
        public double Version { get; set; }

        [JsonProperty("UnitsToMetersScaleFactor")]
        public double UnitsToMetersScaleFactor { get; set; }

        [JsonProperty("WorldUpDirection")]
        public double[] WorldUpDirection { get; set; }

        [JsonProperty("WorldFrontDirection")]
        public double[] WorldFrontDirection { get; set; }

        [JsonProperty("WorldRightDirection")]
        public double[] WorldRightDirection { get; set; }

        [JsonProperty("Position")]
        public double[] Position { get; set; }

        [JsonProperty("ViewDirection")]
        public double[] ViewDirection { get; set; }

        [JsonProperty("UpDirection")]
        public double[] UpDirection { get; set; }

        [JsonProperty("Projection")]
        public string Projection { get; set; }

        [JsonProperty("VerticalExtent")]
        public double VerticalExtent { get; set; }

        [JsonProperty("HorizontalExtent")]
        public double HorizontalExtent { get; set; }

        [JsonProperty("TargetDistance")]
        public double TargetDistance { get; set; }

        [JsonProperty("NearDistance")]
        public double NearDistance { get; set; }

        [JsonProperty("NearDistanceType")]
        public string NearDistanceType { get; set; }

        [JsonProperty("FarDistance")]
        public double FarDistance { get; set; }

        [JsonProperty("FarDistanceType")]
        public string FarDistanceType { get; set; }

        [JsonProperty("UpOffset")]
        public double UpOffset { get; set; }

        [JsonProperty("RightOffset")]
        public double RightOffset { get; set; }

        [JsonProperty("ImageFit")]
        public string ImageFit { get; set; }

        [JsonProperty("HorizontalScale")]
        public double HorizontalScale { get; set; }

        [JsonProperty("ApertureDiameter")]
        public double ApertureDiameter { get; set; }

        [JsonProperty("ShutterSpeed")]
        public double ShutterSpeed { get; set; }

        /// <summary>
        /// Only points and lengths receive scale: Position is passed to BcfCoordinate with it, and
        /// TargetDistance and VerticalExtent are multiplied by it, while the direction vectors are
        /// passed without it. The unit is always reported as feet, and ViewToWorldScale is fixed at
        /// 1.
        /// </summary>
        public BcfOrthogonalCamera ToBcfOrthogonalCamera(float scale)
        {
            var camera = new BcfOrthogonalCamera
            {
                CameraDirection = new BcfCoordinate(ViewDirection),
                CameraUpVector = new BcfCoordinate(UpDirection),
                CameraViewPoint = new BcfCoordinate(Position, scale),
                TargetDistance = TargetDistance * scale,
                VerticalExtent = VerticalExtent * scale,
                Unit = UnitConverter.UnitAbbreviation(Units.Feet),
                ViewToWorldScale = 1
            };
            return camera;
        }

        public BcfPerspectiveCamera ToBcfPerspectiveCamera(float scale)
        {
            // Vertical field of view from the view height at the target distance. VerticalExtent
            // 10 and TargetDistance 5 give 2·atan(1) = π/2 radians before RadiansToDegrees is
            // applied. Because this is double division, a TargetDistance of zero does not throw;
            // with a positive VerticalExtent the angle becomes π.
            var fov = 2 * Math.Atan(VerticalExtent / (2 * TargetDistance));

            var camera = new BcfPerspectiveCamera
            {
                CameraDirection = new BcfCoordinate(ViewDirection),
                CameraUpVector = new BcfCoordinate(UpDirection),
                CameraViewPoint = new BcfCoordinate(Position, scale),
                FieldOfView = UnitConverter.RadiansToDegrees(fov),
                TargetDistance = TargetDistance * scale,
                Unit = UnitConverter.UnitAbbreviation(Units.Feet)
            };

            return camera;
        }
    }
}
