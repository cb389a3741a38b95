using Newtonsoft.Json;

namespace Veldalin.Plugins
{
    /// <summary>A BCF point or vector (Navisworks has no host type for it, unlike Revit's XYZ).</summary>
    public class BcfCoordinate
    {
        public BcfCoordinate() { }

        public BcfCoordinate(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public BcfCoordinate(double[] xyz) : this(xyz, 1) { }

        public BcfCoordinate(double[] xyz, float scale) : this(xyz[0] * scale, xyz[1] * scale, xyz[2] * scale) { }

        [JsonProperty("x")] public double X { get; set; }
        [JsonProperty("y")] public double Y { get; set; }
        [JsonProperty("z")] public double Z { get; set; }

        public double[] ToArray() => new[] { X, Y, Z };

        /// <summary>The components rounded to whole numbers (an axis-aligned plane normal).</summary>
        public int[] ToIntegerArray() => new[] { (int)Math.Round(X), (int)Math.Round(Y), (int)Math.Round(Z) };
    }
}
