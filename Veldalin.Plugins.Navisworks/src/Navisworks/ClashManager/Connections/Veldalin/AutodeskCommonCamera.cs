/*
 * Describes a camera as Json.NET reads it from the string that a Navisworks viewpoint's GetCamera
 * returns. CameraConverter uses it as the input of ToBcfCamera and as the result of
 * ToAutodeskCommonCamera. Every property is marked Required.Always, so JSON missing any one of
 * them makes deserialization throw JsonSerializationException. ToAutodeskCommonCamera relies on
 * that exception to tell this format apart from a BCF camera. Vector properties are double arrays,
 * and the converter reads elements 0 to 2 of them.
 */
using Newtonsoft.Json;
using System;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin
{
    public class AutodeskCommonCamera
    {
        [JsonProperty(Required = Required.Always)]
        public double ApertureDiameter { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double FarDistance { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string FarDistanceType { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double HorizontalExtent { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double HorizontalScale { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string ImageFit { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double NearDistance { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string NearDistanceType { get; set; }
        /// <summary>
        /// CameraConverter reads Position as x, y and z. On the BCF path it replaces this array
        /// with a fresh one and then converts each element in place.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public double[] Position { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string Projection { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double UpOffset { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double RightOffset { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double ShutterSpeed { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double TargetDistance { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string Type { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double UnitsToMetersScaleFactor { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double[] UpDirection { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double Version { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double VerticalExtent { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double[] ViewDirection { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double[] WorldUpDirection { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double[] WorldFrontDirection { get; set; }
        [JsonProperty(Required = Required.Always)]
        public double[] WorldRightDirection { get; set; }
    }
}
