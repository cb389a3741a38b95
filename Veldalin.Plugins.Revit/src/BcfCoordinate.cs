namespace Veldalin.Plugins
{
    /// <summary>
    /// Only members marked JsonProperty are serialized, under the lowercase names x, y and z, so
    /// the helper methods and Empty never appear in the JSON.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.ComVisible(true)]
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class BcfCoordinate
    {
        public BcfCoordinate()
        {
        }

        public BcfCoordinate(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        [Newtonsoft.Json.JsonProperty("x")]
        public double X { get; set; }

        [Newtonsoft.Json.JsonProperty("y")]
        public double Y { get; set; }

        [Newtonsoft.Json.JsonProperty("z")]
        public double Z { get; set; }

        // Helper method to convert to double[]
        public double[] ToDoubleArray()
        {
            return new double[] { X, Y, Z };
        }
        
        // Helper method to convert to int[]
        public int[] ToIntegerArray()
        {
            // Convert.ToInt32 rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4; NaN or
            // values outside the Int32 range throw OverflowException.
            return new int[] 
            { 
                System.Convert.ToInt32(X), 
                System.Convert.ToInt32(Y), 
                System.Convert.ToInt32(Z) 
            };
        }
        
        // Implicit conversion operator to double[]
        public static implicit operator double[](BcfCoordinate coordinate)
        {
            // A null coordinate yields a null array instead of throwing.
            return coordinate?.ToDoubleArray();
        }

        public static readonly BcfCoordinate Empty = new BcfCoordinate(0.0, 0.0, 0.0);
        
        /// <summary>
        /// Creates a BCF coordinate from a Revit XYZ point.
        /// </summary>
        /// <param name="xyz">The XYZ point to convert.</param>
        public BcfCoordinate(Autodesk.Revit.DB.XYZ xyz)
        {
            // Throws ArgumentNullException for a null point, before the scaling constructor runs.
            CommunityToolkit.Diagnostics.Guard.IsNotNull(xyz, nameof(xyz));
            
            X = xyz.X;
            Y = xyz.Y;
            Z = xyz.Z;
        }
        
        /// <summary>
        /// Creates a BCF coordinate from a Revit XYZ point with scale adjustment.
        /// </summary>
        /// <param name="xyz">The XYZ point to convert.</param>
        /// <param name="scale">The scale factor to apply.</param>
        public BcfCoordinate(Autodesk.Revit.DB.XYZ xyz, float scale)
            : this(xyz)
        {
            // The float scale widens to double; for example, (10, 0, -2) at scale 2 gives (20, 0,
            // -4).
            X = X * scale;
            Y = Y * scale;
            Z = Z * scale;
        }
        
        /// <summary>
        /// Converts this BCF coordinate to a Revit XYZ point, transforming from the specified unit system.
        /// </summary>
        /// <param name="fromUnit">The unit system of this coordinate.</param>
        /// <returns>A Revit XYZ point with coordinates converted to Revit units.</returns>
        public Autodesk.Revit.DB.XYZ ToXYZ(string fromUnit)
        {
            var xyz = new Autodesk.Revit.DB.XYZ(
                UnitConverter.ToRevitUnits(this.X, fromUnit),
                UnitConverter.ToRevitUnits(this.Y, fromUnit),
                UnitConverter.ToRevitUnits(this.Z, fromUnit)
            );
           
           return xyz;
        }
    }
}
