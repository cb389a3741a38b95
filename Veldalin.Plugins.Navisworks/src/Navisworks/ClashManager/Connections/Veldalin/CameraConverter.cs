/*
 * Converts cameras in both directions between the Navisworks camera JSON held in
 * AutodeskCommonCamera and BCF-style JSON whose top-level key is perspective_camera or
 * orthogonal_camera. ToBcfCamera reads the Navisworks form, derives a field of view for
 * perspective views and tags the result with the active document's unit abbreviation.
 * ToAutodeskCommonCamera accepts either form. It returns Navisworks JSON as parsed. For BCF, it
 * starts from a copy of the current viewpoint's camera, so fields BCF lacks keep their current
 * values, then overwrites position, directions, projection and distances. Both directions read
 * Application.ActiveDocument.
 */
using Autodesk.Navisworks.Api;
using Newtonsoft.Json;
using System;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin
{
    public static class CameraConverter
    {
        /// <summary>
        /// BCF perspective camera shape with snake_case JSON names. Every member except unit must
        /// be present when reading, and a missing unit leaves Unit null.
        /// </summary>
        private class BcfPerspectiveCamera
        {
            [JsonProperty("camera_view_point", Required = Required.Always)]
            public BcfCoordinate CameraViewPoint { get; set; }
            [JsonProperty("camera_direction", Required = Required.Always)]
            public BcfCoordinate CameraDirection { get; set; }
            [JsonProperty("camera_up_vector", Required = Required.Always)]
            public BcfCoordinate CameraUpVector { get; set; }
            [JsonProperty("field_of_view", Required = Required.Always)]
            public double FieldOfView { get; set; }
            [JsonProperty("target_distance", Required = Required.Always)]
            public double TargetDistance { get; set; }
            [JsonProperty("unit", Required = Required.Default)]
            public string Unit { get; set; }

        }
        /// <summary>
        /// Orthogonal counterpart: view_to_world_scale and vertical_extent take the place of
        /// field_of_view, and unit is optional here too.
        /// </summary>
        private class BcfOrthogonalCamera
        {
            [JsonProperty("camera_view_point", Required = Required.Always)]
            public BcfCoordinate CameraViewPoint { get; set; }
            [JsonProperty("camera_direction", Required = Required.Always)]
            public BcfCoordinate CameraDirection { get; set; }
            [JsonProperty("camera_up_vector", Required = Required.Always)]
            public BcfCoordinate CameraUpVector { get; set; }
            [JsonProperty("view_to_world_scale", Required = Required.Always)]
            public double ViewToWorldScale { get; set; }
            [JsonProperty("target_distance", Required = Required.Always)]
            public double TargetDistance { get; set; }
            [JsonProperty("vertical_extent", Required = Required.Always)]
            public double VerticalExtent { get; set; }
            [JsonProperty("unit", Required = Required.Default)]
            public string Unit { get; set; }
        }

        /// <summary>
        /// Both properties are dynamic and not required, so this wrapper accepts any content under
        /// either key. It is used only to find which key is present before a strict wrapper is
        /// read.
        /// </summary>
        private class BcfGenericWrapper
        {
            [JsonProperty("perspective_camera")]
            public dynamic PerspectiveCamera { get; set; }
            [JsonProperty("orthogonal_camera")]
            public dynamic OrthogonalCamera { get; set; }
        }
        /// <summary>
        /// Strict wrapper: reading throws if perspective_camera is missing, and writing produces
        /// JSON with that single top-level key.
        /// </summary>
        private class BcfPerspectiveCameraWrapper
        {
            [JsonProperty("perspective_camera", Required = Required.Always)]
            public BcfPerspectiveCamera PerspectiveCamera { get; set; }
        }

        /// <summary>
        /// Same strict single-key rule as the perspective wrapper, for orthogonal_camera.
        /// </summary>
        private class BcfOrthogonalCameraWrapper
        {
            [JsonProperty("orthogonal_camera", Required = Required.Always)]
            public BcfOrthogonalCamera OrthogonalCamera { get; set; }
        }

        /// <summary>
        /// Three-component vector. X, y and z have no Required setting, so a missing component
        /// reads as 0.
        /// </summary>
        private class BcfCoordinate
        {
            [JsonProperty("x")]
            public double X { get; set; }
            [JsonProperty("y")]
            public double Y { get; set; }
            [JsonProperty("z")]
            public double Z { get; set; }
            public double[] ToArray()
            {
                return new double[] { X, Y, Z };
            }
        }
        /// <summary>
        /// Builds BCF JSON from Navisworks camera JSON, and input missing any camera field throws.
        /// Only the exact Projection string "Perspective" takes the perspective branch; any other
        /// value is written as an orthogonal camera.
        /// </summary>
        public static string ToBcfCamera(string json)
        {
            var navisCamera = JsonConvert.DeserializeObject<AutodeskCommonCamera>(json);
            // Factor applied to position and lengths. With 1 they are written unchanged, in the
            // active document's units, and the Unit abbreviation records which units those are.
            var unitConversion_FeetToMeters = 1;
            // Angle in radians that VerticalExtent spans at TargetDistance. Extent 2 and distance
            // 1 give 2·atan(1) = π/2, written as 90 degrees. A zero distance with a positive
            // extent gives 2·atan(∞) = π, or 180 degrees.
            var diagonalFieldOfView = (2.0 * Math.Atan(navisCamera.VerticalExtent / (2.0 * navisCamera.TargetDistance)));

            if (navisCamera.Projection == "Perspective")
            {
                // Direction vectors get scale 1 because they are unitless; only the view point and
                // target distance go through the length factor.
                var perspectiveCam = new BcfPerspectiveCamera
                {
                    CameraUpVector = ToBcfCoordinate(navisCamera.UpDirection, 1),
                    CameraDirection = ToBcfCoordinate(navisCamera.ViewDirection, 1),
                    CameraViewPoint = ToBcfCoordinate(navisCamera.Position, unitConversion_FeetToMeters),
                    FieldOfView = ConvertRadiansToDegrees(diagonalFieldOfView),
                    TargetDistance = navisCamera.TargetDistance * unitConversion_FeetToMeters,
                    Unit = UnitConverter.UnitAbbreviation(Application.ActiveDocument.Units)
                };

                var wrapper = new BcfPerspectiveCameraWrapper { PerspectiveCamera = perspectiveCam };
                return JsonConvert.SerializeObject(wrapper);
            }
            else
            {
                // ViewToWorldScale is fixed at 1.0, and VerticalExtent passes through the same
                // length factor as the view point and target distance.
                var orthographicCam = new BcfOrthogonalCamera
                {
                    CameraUpVector = ToBcfCoordinate(navisCamera.UpDirection, 1),
                    CameraDirection = ToBcfCoordinate(navisCamera.ViewDirection, 1),
                    CameraViewPoint = ToBcfCoordinate(navisCamera.Position, unitConversion_FeetToMeters),
                    TargetDistance = navisCamera.TargetDistance * unitConversion_FeetToMeters,
                    VerticalExtent = navisCamera.VerticalExtent * unitConversion_FeetToMeters,
                    ViewToWorldScale = 1.0,
                    Unit = UnitConverter.UnitAbbreviation(Application.ActiveDocument.Units)
                };

                var wrapper = new BcfOrthogonalCameraWrapper { OrthogonalCamera = orthographicCam };
                return JsonConvert.SerializeObject(wrapper);
            }
        }

        /// <summary>
        /// Returns a Navisworks camera from either format. Strict deserialization is tried first. A
        /// JsonSerializationException, raised when any required camera field is missing, sends the
        /// input down the BCF path. Other Json.NET exceptions, such as those for malformed JSON,
        /// are not caught here.
        /// </summary>
        public static AutodeskCommonCamera ToAutodeskCommonCamera(string json)
        {

            // First we test if it is already a valid AutodeskCommonCamera
            try
            {
                return JsonConvert.DeserializeObject<AutodeskCommonCamera>(json);
            }
            catch (JsonSerializationException)
            {
                // Copy of the current viewpoint. Its camera supplies every field BCF does not
                // carry, and its AspectRatio turns vertical extents into horizontal ones below.
                var currentView = Application.ActiveDocument.CurrentViewpoint.CreateCopy();

                //This lets us fill missing properties, like AspectRatio, which is not 
                // part of the BCF camera specification
                AutodeskCommonCamera navisCamera = JsonConvert.DeserializeObject<AutodeskCommonCamera>(currentView.GetCamera());

                {
                    // Loose read to find which camera key is present. When both are present, the
                    // orthogonal camera wins.
                    var bcfWrapper = JsonConvert.DeserializeObject<BcfGenericWrapper>(json);

                    if (bcfWrapper.OrthogonalCamera != null)
                    {
                        // Strict re-read of the same JSON. A BCF orthogonal camera missing a
                        // required member throws here, and because this runs inside the catch
                        // block, that exception leaves the method.
                        BcfOrthogonalCameraWrapper wrapper = JsonConvert.DeserializeObject<BcfOrthogonalCameraWrapper>(json);

                        navisCamera.Position = wrapper.OrthogonalCamera.CameraViewPoint.ToArray();
                        navisCamera.UpDirection = wrapper.OrthogonalCamera.CameraUpVector.ToArray();
                        navisCamera.ViewDirection = wrapper.OrthogonalCamera.CameraDirection.ToArray();
                        navisCamera.Projection = "Orthographic";
                        navisCamera.TargetDistance = wrapper.OrthogonalCamera.TargetDistance;
                        navisCamera.VerticalExtent = wrapper.OrthogonalCamera.VerticalExtent;

                        // A null unit means the values are used as given. Otherwise, when the BCF
                        // unit differs from the document's, each length is passed through
                        // UnitConverter.Convert with the document's units and the BCF unit.
                        // Direction vectors are never converted.
                        if (wrapper.OrthogonalCamera.Unit != null)
                        {
                            Units unit = UnitConverter.UnitFromAbbreviation(wrapper.OrthogonalCamera.Unit);
                            if (unit != Application.ActiveDocument.Units)
                            {
                                navisCamera.Position[0] = UnitConverter.Convert(navisCamera.Position[0],
                                    Application.ActiveDocument.Units, unit);
                                navisCamera.Position[1] = UnitConverter.Convert(navisCamera.Position[1],
                                    Application.ActiveDocument.Units, unit);
                                navisCamera.Position[2] = UnitConverter.Convert(navisCamera.Position[2],
                                    Application.ActiveDocument.Units, unit);

                                navisCamera.TargetDistance = UnitConverter.Convert(navisCamera.TargetDistance,
                                    Application.ActiveDocument.Units, unit);
                                navisCamera.VerticalExtent = UnitConverter.Convert(navisCamera.VerticalExtent,
                                    Application.ActiveDocument.Units, unit);
                            }
                        }

                        // Horizontal extent follows the current view's aspect ratio: a vertical
                        // extent of 10 with aspect ratio 1.5 gives 15.
                        navisCamera.HorizontalExtent = navisCamera.VerticalExtent * currentView.AspectRatio;

                    }
                    else if (bcfWrapper.PerspectiveCamera != null)
                    {
                        BcfPerspectiveCameraWrapper wrapper = JsonConvert.DeserializeObject<BcfPerspectiveCameraWrapper>(json);

                        // The value is normalized to radians before the vertical extent is derived
                        // from it.
                        double fieldOfView = SanifyFieldOfView(wrapper.PerspectiveCamera.FieldOfView);

                        navisCamera.Position = wrapper.PerspectiveCamera.CameraViewPoint.ToArray();
                        navisCamera.UpDirection = wrapper.PerspectiveCamera.CameraUpVector.ToArray();
                        navisCamera.ViewDirection = wrapper.PerspectiveCamera.CameraDirection.ToArray();
                        navisCamera.Projection = "Perspective";
                        navisCamera.TargetDistance = wrapper.PerspectiveCamera.TargetDistance;

                        // Same unit handling as the orthogonal branch, but only position and
                        // target distance are converted, because the vertical extent is derived
                        // afterwards from the converted distance.
                        if (wrapper.PerspectiveCamera.Unit != null)
                        {
                            Units unit = UnitConverter.UnitFromAbbreviation(wrapper.PerspectiveCamera.Unit);
                            if (unit != Application.ActiveDocument.Units)
                            {
                                navisCamera.Position[0] = UnitConverter.Convert(navisCamera.Position[0],
                                    Application.ActiveDocument.Units, unit);
                                navisCamera.Position[1] = UnitConverter.Convert(navisCamera.Position[1],
                                    Application.ActiveDocument.Units, unit);
                                navisCamera.Position[2] = UnitConverter.Convert(navisCamera.Position[2],
                                    Application.ActiveDocument.Units, unit);
                                navisCamera.TargetDistance = UnitConverter.Convert(navisCamera.TargetDistance,
                                    Application.ActiveDocument.Units, unit);
                            }
                        }
                        //https://forums.autodesk.com/t5/navisworks-api/camera-transfer-from-navisworks-to-revit/td-p/11856538
                        navisCamera.VerticalExtent = 2 * navisCamera.TargetDistance * Math.Tan(fieldOfView / 2);
                        // The line above sets the vertical extent to 2·d·tan(fov/2), using the
                        // converted target distance. Distance 10 at 90 degrees gives 2·10·tan(45°)
                        // = 20, and with aspect ratio 1.5 the horizontal extent is 30.
                        navisCamera.HorizontalExtent = navisCamera.VerticalExtent * currentView.AspectRatio;
                    }
                    else
                    {
                        // Reached when neither camera key holds a value; the input is rejected
                        // with a plain Exception.
                        throw new Exception("Camera type not supported");
                    }
                }

                // Members not set above, such as the near and far distances and the world
                // directions, still hold the current viewpoint's values.
                return navisCamera;
            }
        }

        /// <summary>
        /// Copies the first three elements, each multiplied by scale. An array shorter than three
        /// throws IndexOutOfRangeException, and any extra elements are ignored.
        /// </summary>
        private static BcfCoordinate ToBcfCoordinate(double[] xyz, float scale)
        {
            BcfCoordinate coordinate = new BcfCoordinate();
            coordinate.X = xyz[0] * scale;
            coordinate.Y = xyz[1] * scale;
            coordinate.Z = xyz[2] * scale;
            return coordinate;
        }

        /// <summary>
        /// Normalizes a BCF field of view to radians by its magnitude. Values below 0.0598 or above
        /// 179.9 are replaced by 65 degrees, about 1.134 rad. Values from 0.0598 up to but not
        /// including π are taken as radians already, so 1.2 stays 1.2. Values from π to 179.9 are
        /// taken as degrees, so 60 becomes about 1.047. As a result, 3 is read as radians and 4 as
        /// degrees.
        /// </summary>
        private static double SanifyFieldOfView(double fieldOfView)
        {
            // There are multiple tools generating BCF files and not all of them respect the BCF spec
            // This is a workaround to try to detect some edge cases.
            if (fieldOfView < 0.0598 || fieldOfView > 179.9)
            {
                return ConvertDegreesToRadians(65);
            }
            else if (fieldOfView < Math.PI)
            {
                return fieldOfView;
            }
            else
            {
                // Normal case, field of view is given in degrees
                return ConvertDegreesToRadians(fieldOfView);
            }
        }
        /// <summary>
        /// Multiplies by π/180, so 180 degrees gives π.
        /// </summary>
        public static double ConvertDegreesToRadians(double degrees)
        {
            return (Math.PI / 180) * degrees;
        }

        /// <summary>
        /// Inverse of ConvertDegreesToRadians: π/2 gives 90.
        /// </summary>
        public static double ConvertRadiansToDegrees(double radians)
        {
            return (180 / Math.PI) * radians;
        }
    }
}
