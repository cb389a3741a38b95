/*
 * Converts a Navisworks Viewpoint into BCF camera data: a view direction, a position, and a
 * perspective or orthogonal camera scaled to feet. The direction is the default -Z view vector
 * rotated by the viewpoint's quaternion through MultiplyRotation3D. The camera is read from the
 * JSON that GetCamera returns.
 */
using Autodesk.Navisworks.Api;
using Newtonsoft.Json;

namespace Veldalin.Plugins.Navisworks
{
    public static class ViewpointExtensions
    {
        /// <summary>
        /// Computes q·v·q⁻¹, where v is the pure quaternion (0,0,-1) with scalar D of 0. For an
        /// identity rotation (0,0,0,1) this gives the direction (0,0,-1).
        /// </summary>
        public static BcfCoordinate GetDirection(this Viewpoint viewpoint)
        {
            var rotationQuaternion = viewpoint.Rotation;

            // Use a vector with length 1 pointing in the negative Z direction as the default view vector
            using (var defaultViewVector = new Rotation3D(0, 0, -1, 0))
            // Rotate the camera's default view vector by the camera's rotation quaternion to get the camera's view vector
            using (var firstRotation = MultiplyRotation3D(defaultViewVector, rotationQuaternion.Invert()))
            using (var secondRotation = MultiplyRotation3D(rotationQuaternion, firstRotation))
            using (var viewVector = new Vector3D(secondRotation.A, secondRotation.B, secondRotation.C))
            {
                viewVector.Normalize();

                return new BcfCoordinate(viewVector.X, viewVector.Y, viewVector.Z);
            }
        }

        public static BcfCoordinate GetPosition(this Viewpoint viewpoint)
        {
            return new BcfCoordinate(viewpoint.Position.X, viewpoint.Position.Y, viewpoint.Position.Z);
        }

        public static BcfCamera ToBcfCamera(this Viewpoint viewpoint, Units documentUnit)
        {
            var camera = JsonConvert.DeserializeObject<AutodeskCamera>(viewpoint.GetCamera());

            // This is the factor from document units to feet; for a document in meters it is about
            // 3.28.
            var unitFactor = (float)UnitConversion.ScaleFactor(documentUnit, Units.Feet);

            // Any projection string other than "Perspective" is treated as orthographic.
            if (camera.Projection == "Perspective")
            {
                return new BcfCamera() { PerspectiveCamera = camera.ToBcfPerspectiveCamera(unitFactor) };
            }
            else // Orthographic
            {
                return new BcfCamera() { OrthogonalCamera = camera.ToBcfOrthogonalCamera(unitFactor) };
            }
        }

        /// <summary>
        /// Quaternion product r2·r1, with A, B and C as the vector part and D as the scalar, then
        /// normalized to unit length.
        /// </summary>
        internal static Rotation3D MultiplyRotation3D(Rotation3D r2, Rotation3D r1)
        {
            var result = new Rotation3D(r2.D * r1.A + r2.A * r1.D + r2.B * r1.C - r2.C * r1.B,
                r2.D * r1.B + r2.B * r1.D + r2.C * r1.A - r2.A * r1.C,
                r2.D * r1.C + r2.C * r1.D + r2.A * r1.B - r2.B * r1.A,
                r2.D * r1.D - r2.A * r1.A - r2.B * r1.B - r2.C * r1.C);
            result.Normalize();
            return result;
        }
    }
}
