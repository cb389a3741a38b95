using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Veldalin.Plugins.Resources;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Contains <see cref="View3D"/> related extensions.
/// </summary>
internal static class ViewExtensions
{
    /// <summary>
    /// Hides the section box of a <see cref="View3D"/>
    /// </summary>
    /// <param name="view"></param>
    public static void HideSectionBox(this View3D view)
    {
        // The section box element id is taken as the view id minus one, so this relies on that
        // numbering and hides whatever element has that id.
        var sectionBoxId = new ElementId(view.Id.Value() - 1);

        view.Document.WithTransaction(
            Strings.TransactionHideSectionBox,
            () => view.HideElements([sectionBoxId]));
    }

    /// <summary>
    /// Sets the section box of a <see cref="View3D"/> to the model extents. Hides the section box.
    /// </summary>
    /// <param name="view"></param>
    public static void ResetSectionBox(this View3D view)
    {
        var sectionBox = view.Document.GetModelExtents();
        // The box is disabled before it is applied, so after the reset the view shows no active
        // section box.
        sectionBox.Enabled = false;

        view.Document.WithTransaction(
            Strings.TransactionResetSectionBox,
            () => view.SetSectionBox(sectionBox));
    }

    /// <summary>
    /// Sets the camera of a <see cref="View3D"/> to the given <see cref="BcfCamera"/>.
    /// </summary>
    /// <param name="view"></param>
    /// <param name="document"></param>
    /// <param name="bcfCamera"></param>
    public static void SetBcfCamera(this View3D view, UIDocument document, BcfCamera bcfCamera)
    {
        // setting orthographic camera
        if (bcfCamera?.OrthogonalCamera != null)
        {
            // The orthogonal camera takes precedence when both are present, and a null camera or
            // one with neither member leaves the view unchanged.
            view.SetBcfOrthogonalCamera(document, bcfCamera.OrthogonalCamera);
        }
        // setting perspective camera
        else if (bcfCamera?.PerspectiveCamera != null)
        {
            view.SetBcfPerspectiveCamera(bcfCamera.PerspectiveCamera);
        }
    }

    /// <summary>
    /// Sets the <see cref="View3D.GetSectionBox"/> to the given extents.
    /// When no sections exists then sets the section box to the model extents.
    /// </summary>
    /// <param name="view"></param>
    /// <param name="sections"></param>
    public static void SetSectionBox(this View3D view, IEnumerable<BcfClippingPlane> sections)
    {
        var sectionBox = view.Document.GetModelExtents();
        // With no planes given, the box stays at the full model extents.
        sectionBox.AdjustToSectionPlanes(sections);
        // The box is trimmed to the clipping planes first and then enabled, so the trimmed extents
        // are the ones that take effect.
        sectionBox.Enabled = true;

        view.Document.WithTransaction(
            Strings.TransactionSetSectionBox,
            () => view.SetSectionBox(sectionBox));
    }

    /// <summary>
    /// Sets the <see cref="View3D.ViewDirection"/> taking <see cref="View3D.UpDirection"/> and <see cref="View3D.Origin"/> into account.
    /// </summary>
    /// <param name="view"></param>
    /// <param name="viewDirection"></param>
    public static void SetViewDirection(this View3D view, XYZ viewDirection)
    {
        // The current origin and up direction are kept, so only the view direction changes.
        using var orientation = new ViewOrientation3D(view.Origin, view.UpDirection, viewDirection);
        view.Document.WithTransaction(
           Strings.TransactionSetViewDirection,
           () => view.SetOrientation(orientation));
    }

    /// <summary>
    /// Sets the <see cref="View3D.Origin"/> taking <see cref="View3D.UpDirection"/> and <see cref="View3D.ViewDirection"/> into account.
    /// </summary>
    /// <param name="view"></param>
    /// <param name="origin"></param>
    public static void SetViewOrigin(this View3D view, XYZ origin)
    {
        // The current up and view directions are kept, so only the origin moves.
        using var orientation = new ViewOrientation3D(origin, view.UpDirection, view.GetOrientation().ForwardDirection);
        view.Document.WithTransaction(
           Strings.TransactionSetViewOrigin,
           () => view.SetOrientation(orientation));
    }

    /// <summary>
    /// Shows the section box of a <see cref="View3D"/>
    /// </summary>
    /// <param name="view"></param>
    public static void ShowSectionBox(this View3D view)
    {
        // This uses the same view-id-minus-one rule as HideSectionBox, so the two calls act on the
        // same element.
        var sectionBoxId = new ElementId(view.Id.Value() - 1);

        view.Document.WithTransaction(
            Strings.TransactionShowSectionBox,
            () => view.UnhideElements([sectionBoxId]));
    }

    /// <summary>
    /// Turns the <see cref="View3D"/> to <see cref="BcfCamera"/>.
    /// </summary>
    /// <param name="view"></param>
    /// <param name="document"></param>
    /// <returns></returns>
    public static BcfCamera ToBcfCamera(this View3D view, UIDocument document)
    {
        // orthographic view
        if (!view.IsPerspective)
        {
            var bcfOrthogonalCamera = view.ToBcfOrthogonalCamera(document);
            // Only the orthogonal member is set, so readers can tell the camera type by which
            // member is non-null.
            return new BcfCamera { OrthogonalCamera = bcfOrthogonalCamera };
        }

        // fallback to perspective view
        var bcfPerspectiveCamera = view.ToBcfPerspectiveCamera();
        return new BcfCamera { PerspectiveCamera = bcfPerspectiveCamera };
    }

    /// <summary>
    /// Sets the bcf orthogonal camera to the view.
    /// </summary>
    /// <param name="view"></param>
    /// <param name="document"></param>
    /// <param name="orthogonalCamera"></param>
    private static void SetBcfOrthogonalCamera(this View3D view, UIDocument document, BcfOrthogonalCamera orthogonalCamera)
    {
        // All camera values are converted from the camera's own unit before use, so mixed-unit
        // input is not applied raw.
        double viewToWorldScale = UnitConverter.ToRevitUnits(orthogonalCamera.ViewToWorldScale, orthogonalCamera.Unit);
        XYZ cameraDirection = orthogonalCamera.CameraDirection.ToXYZ(orthogonalCamera.Unit);
        XYZ cameraUpVector = orthogonalCamera.CameraUpVector.ToXYZ(orthogonalCamera.Unit);
        XYZ cameraViewPoint = orthogonalCamera.CameraViewPoint.ToXYZ(orthogonalCamera.Unit);

        using var orient3D = UnitConverter.ConvertBasePoint(view.Document, cameraViewPoint, cameraUpVector, cameraDirection, true);

        view.Document.WithTransaction(
            Strings.TransactionSetOrthoginalCamera,
            () =>
            {
                // turn to orthographic
                if (view.IsPerspective)
                {
                    // The view is switched to isometric before the orientation is set, so the
                    // orientation applies to an orthographic view.
                    view.ToggleToIsometric();
                }

                // Temporary hide or isolate is cleared so the restored viewpoint is not filtered
                // by a leftover temporary state.
                view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
                view.SetOrientation(orient3D);
            });

        // set active view, as this is required to set the zoom corners
        document.ActiveView = view;

        // calculate opposite corners of the display rectangle
        XYZ originUp = document.ActiveView.Origin.Add(document.ActiveView.UpDirection.Multiply(viewToWorldScale));
        XYZ originDown = document.ActiveView.Origin.Subtract(document.ActiveView.UpDirection.Multiply(viewToWorldScale));
        XYZ bottomLeftCorner = originUp.Subtract(document.ActiveView.RightDirection.Multiply(viewToWorldScale));
        XYZ topRightCorner = originDown.Add(document.ActiveView.RightDirection.Multiply(viewToWorldScale));

        // Zoom corners can only be applied once the view is active and its orientation is
        // committed by the transaction above.
        document.GetUIViewForViewId(view.Id).ZoomAndCenterRectangle(bottomLeftCorner, topRightCorner);

        // this is required, otherwise the selected items in the model tree won't be focused
        document.RefreshActiveView();
    }

    /// <summary>
    /// Sets the bcf perspective camera to the view.
    /// </summary>
    /// <param name="view"></param>
    /// <param name="perspectiveCamera"></param>
    private static void SetBcfPerspectiveCamera(this View3D view, BcfPerspectiveCamera perspectiveCamera)
    {
        XYZ cameraViewPoint = perspectiveCamera.CameraViewPoint.ToXYZ(perspectiveCamera.Unit);
        XYZ cameraDirection = perspectiveCamera.CameraDirection.ToXYZ(perspectiveCamera.Unit);
        XYZ cameraUpVector = perspectiveCamera.CameraUpVector.ToXYZ(perspectiveCamera.Unit);
        // The incoming up vector may not be perpendicular to the direction, so it is rebuilt from
        // the direction before the orientation is constructed.
        var orient3D = new ViewOrientation3D(cameraViewPoint, SanifyUpDirection(cameraUpVector, cameraDirection), cameraDirection);

        try
        {
            view.Document.WithTransaction(Strings.TransactionSetPerspectiveCamera, void () =>
            {
                // turn to persepctive
                if (!view.IsPerspective)
                {
                    view.ToggleToPerspective();
                }

                view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
                view.SetOrientation(orient3D);

                var parameter = view.get_Parameter((BuiltInParameter)(-1005110));
                // The value is written only when the parameter already holds one.
                if (parameter.HasValue)
                {
                    parameter.Set(0);
                }

                // removes the crop
                view.CropBoxActive = false;
                view.CropBoxVisible = false;
                // The orientation is saved after the crop is removed, so the stored view keeps the
                // uncropped camera.
                view.SaveOrientation();
            });
        }
        finally
        {
            // The orientation is disposed whether or not the transaction throws.
            orient3D?.Dispose();
        }
    }

    /// <summary>
    /// Turns the <see cref="View"/> to <see cref="BcfOrthogonalCamera"/>.
    /// </summary>
    /// <param name="view"></param>
    /// <param name="document"></param>
    /// <returns></returns>
    private static BcfOrthogonalCamera ToBcfOrthogonalCamera(this View view, UIDocument document)
    {
        UIView uiView = document.GetUIViewForViewId(view.Id);
        XYZ[] corners = uiView.GetZoomCorners();
        XYZ corner0 = corners[0];
        XYZ corner1 = corners[1];

        // The camera view point is the midpoint of the two zoom corners, for example (0,0,0) and
        // (10,4,2) give (5,2,1).
        var x = (corner0.X + corner1.X) / 2;
        var y = (corner0.Y + corner1.Y) / 2;
        var z = (corner0.Z + corner1.Z) / 2;
        var viewPoint = new XYZ(x, y, z);

        // calculations as per the actual BCF viewpoint definition:
        // https://github.com/buildingSMART/BCF-XML/blob/master/Documentation/ImplementersGuide_v2.1.md#viewpoint
        // UIView.ZoomCorners doesn't match exactly the BIM360/FieldUser representation, must adjust specially for BCF export
        using var orient3D = UnitConverter.ConvertBasePoint(view.Document, viewPoint, view.UpDirection, view.ViewDirection, false);

        XYZ dif = corner0.Subtract(corner1);
        // Half the corner-to-corner distance is scaled by the sine of the angle between the
        // diagonal and the right direction, which projects the half-diagonal onto the screen's
        // vertical axis.
        var viewToWorldScale = (corner0.DistanceTo(corner1) / 2) * UnitConverter.ToMeters(Math.Sin(dif.AngleTo(view.RightDirection)));

        return new BcfOrthogonalCamera
        {
            CameraDirection = new BcfCoordinate(orient3D.ForwardDirection.ToMeters(), -1),
            CameraUpVector = new BcfCoordinate(orient3D.UpDirection.ToMeters()),
            CameraViewPoint = new BcfCoordinate(orient3D.EyePosition.ToMeters()),
            Unit = "m",
            ViewToWorldScale = viewToWorldScale,
        };
    }

    /// <summary>
    /// Turns the <see cref="View"/> to <see cref="BcfPerspectiveCamera"/>.
    /// </summary>
    /// <param name="view"></param>
    /// <returns></returns>
    private static BcfPerspectiveCamera ToBcfPerspectiveCamera(this View view)
    {
        // This is a fixed field of view, and it is not read from the view.
        const double defaultFieldOfView90Degrees = 45;

        // calculations as per the actual BCF viewpoint definition:
        // https://github.com/buildingSMART/BCF-XML/blob/master/Documentation/ImplementersGuide_v2.1.md#viewpoint
        // UIView.ZoomCorners doesn't match exactly the BIM360/FieldUser representation, must adjust specially for BCF export
        using var orient3D = UnitConverter.ConvertBasePoint(view.Document, view.Origin, view.UpDirection, view.ViewDirection, false);

        return new BcfPerspectiveCamera
        {
            CameraDirection = new BcfCoordinate(orient3D.ForwardDirection.ToMeters(), -1),
            CameraUpVector = new BcfCoordinate(orient3D.UpDirection.ToMeters()),
            CameraViewPoint = new BcfCoordinate(orient3D.EyePosition.ToMeters()),
            FieldOfView = defaultFieldOfView90Degrees,
            Unit = "m",
        };
    }

    /// <summary>
    /// Makes the up direction perpendicular to the forward direction.
    /// </summary>
    /// <param name="upDirection"></param>
    /// <param name="fwdDirection"></param>
    /// <returns></returns>
    private static XYZ SanifyUpDirection(XYZ upDirection, XYZ fwdDirection)
    {
        var forward = fwdDirection.Normalize();
        // Forward × up gives a right vector perpendicular to both, and right × forward gives an up
        // vector perpendicular to forward with unit length. An up vector parallel to forward
        // yields a zero cross product, so no usable up direction results.
        return forward.CrossProduct(upDirection).Normalize().CrossProduct(forward);
    }
}
