// Stand-in for Autodesk.Revit.DB views (RevitAPI.dll ships with Revit; not served): only the members the plug-in calls.
// A 3D view keeps a camera (eye, up, forward), a section box and the ids of elements hidden in it. Each 3D view is made
// right after its section box element, so the box's id is the view's id minus one, as the plug-in expects of Revit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewFamily { Invalid, ThreeDimensional, FloorPlan, CeilingPlan, Elevation, Section, Drafting, Sheet, Schedule }

    public enum ViewDiscipline { Architectural = 1, Structural = 2, Mechanical = 4, Electrical = 8, Plumbing = 16, Coordination = 4095 }

    public enum TemporaryViewMode { RevealHiddenElements, TemporaryHideIsolate, WorksharingDisplay, RevealConstraints, TemporaryViewProperties }

    public class ViewFamilyType : ElementType
    {
        public ViewFamilyType(Document document, ViewFamily viewFamily, string name) : base(document, viewFamily.ToString(), name) => ViewFamily = viewFamily;
        public ViewFamily ViewFamily { get; }
    }

    public abstract class View : Element
    {
        private ViewDiscipline _discipline = ViewDiscipline.Coordination;
        private bool _cropBoxActive, _cropBoxVisible = true;

        internal View(Document document, ElementId typeId, string name) : base(document, BuiltInCategory.OST_Views)
        {
            TypeId = typeId;
            InitializeName(name);
        }

        internal HashSet<ElementId> HiddenElementIds { get; } = new();
        internal ViewOrientation3D Orientation { get; set; }

        public XYZ Origin => Orientation.EyePosition;
        public XYZ UpDirection => Orientation.UpDirection;

        /// <summary>Points from the model towards the viewer, against the forward direction.</summary>
        public XYZ ViewDirection => Orientation.ForwardDirection.Negate();

        public XYZ RightDirection => UpDirection.CrossProduct(ViewDirection);

        public ViewDiscipline Discipline { get => _discipline; set => Change(_discipline, value, v => _discipline = v); }
        public bool CropBoxActive { get => _cropBoxActive; set => Change(_cropBoxActive, value, v => _cropBoxActive = v); }
        public bool CropBoxVisible { get => _cropBoxVisible; set => Change(_cropBoxVisible, value, v => _cropBoxVisible = v); }

        /// <summary>
        /// This stub only checks that each id exists; Revit also refuses elements that cannot be
        /// hidden in the view.
        /// </summary>
        public void HideElements(ICollection<ElementId> elementIds)
        {
            if (elementIds.Any(id => Document.GetElement(id) is null)) throw new ArgumentException("An element to hide does not exist.", nameof(elementIds));
            var before = HiddenElementIds.ToList();
            Document.Modifying(this, () => { HiddenElementIds.Clear(); HiddenElementIds.UnionWith(before); });
            HiddenElementIds.UnionWith(elementIds);
        }

        public void UnhideElements(ICollection<ElementId> elementIds)
        {
            if (elementIds.Any(id => Document.GetElement(id) is null)) throw new ArgumentException("An element to unhide does not exist.", nameof(elementIds));
            var before = HiddenElementIds.ToList();
            Document.Modifying(this, () => { HiddenElementIds.Clear(); HiddenElementIds.UnionWith(before); });
            HiddenElementIds.ExceptWith(elementIds);
        }

        /// <summary>The stand-in never turns a temporary mode on, so there is nothing to turn off.</summary>
        public void DisableTemporaryViewMode(TemporaryViewMode mode) => Document.RequireTransaction();

        protected void Change<T>(T current, T value, Action<T> assign)
        {
            Document.Modifying(this, () => assign(current));
            assign(value);
        }
    }

    internal class SectionBoxElement : Element
    {
        public SectionBoxElement(Document document) : base(document, BuiltInCategory.INVALID) => InitializeName("Section Box");
    }

    public class View3D : View
    {
        private BoundingBoxXYZ _sectionBox;
        private bool _isPerspective, _isSectionBoxActive;

        private View3D(Document document, ElementId typeId, string name) : base(document, typeId, name)
        {
            // The default isometric camera looks down at the origin from the south-east, 100 feet away.
            var forward = new XYZ(-1, 1, -1).Normalize();
            var up = XYZ.BasisZ.Subtract(forward.Multiply(XYZ.BasisZ.DotProduct(forward))).Normalize();
            Orientation = new ViewOrientation3D(forward.Multiply(-100), up, forward);
            SavedOrientation = Orientation;
        }

        internal static View3D Create(Document document, ElementId typeId, string name)
        {
            new SectionBoxElement(document);
            return new View3D(document, typeId, name);
        }

        public bool IsPerspective => _isPerspective;
        internal ViewOrientation3D SavedOrientation { get; private set; }

        public bool IsSectionBoxActive { get => _isSectionBoxActive; set => Change(_isSectionBoxActive, value, v => _isSectionBoxActive = v); }

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            if (document.GetElement(viewFamilyTypeId) is not ViewFamilyType { ViewFamily: ViewFamily.ThreeDimensional })
                throw new ArgumentException("The view family type is not a 3D view type.", nameof(viewFamilyTypeId));
            document.RequireTransaction();
            return Create(document, viewFamilyTypeId, "3D View " + document.Elements.OfType<View3D>().Count());
        }

        public ViewOrientation3D GetOrientation() => Orientation;

        public void SetOrientation(ViewOrientation3D newViewOrientation3D)
        {
            var old = Orientation;
            Document.Modifying(this, () => Orientation = old);
            Orientation = new ViewOrientation3D(newViewOrientation3D.EyePosition, newViewOrientation3D.UpDirection, newViewOrientation3D.ForwardDirection);
        }

        public void SaveOrientation()
        {
            var old = SavedOrientation;
            Document.Modifying(this, () => SavedOrientation = old);
            SavedOrientation = Orientation;
        }

        public void ToggleToPerspective() => Change(_isPerspective, true, v => _isPerspective = v);
        public void ToggleToIsometric() => Change(_isPerspective, false, v => _isPerspective = v);

        public BoundingBoxXYZ GetSectionBox() => _sectionBox?.Copy();

        /// <summary>Stores a copy of the box; the box's Enabled flag turns the section box on or off.</summary>
        public void SetSectionBox(BoundingBoxXYZ boundingBox)
        {
            var (oldBox, oldActive) = (_sectionBox, _isSectionBoxActive);
            Document.Modifying(this, () => (_sectionBox, _isSectionBoxActive) = (oldBox, oldActive));
            _sectionBox = boundingBox.Copy();
            _isSectionBoxActive = boundingBox.Enabled;
        }
    }

    public enum ExportRange { CurrentView, VisibleRegionOfCurrentView, SetOfViews }
    public enum ImageFileType { BMP, JPEGLossless, JPEGMedium, JPEGSmart, PNG, TARGA, TIFF }
    public enum ImageResolution { DPI_72, DPI_150, DPI_300, DPI_600 }
    public enum ZoomFitType { FitToPage, Zoom }

    public class ImageExportOptions : IDisposable
    {
        public ExportRange ExportRange { get; set; }
        public string FilePath { get; set; }
        public ImageFileType HLRandWFViewsFileType { get; set; }
        public ImageFileType ShadowViewsFileType { get; set; }
        public ImageResolution ImageResolution { get; set; }
        public int PixelSize { get; set; } = 512;
        public string ViewName { get; set; }
        public ZoomFitType ZoomType { get; set; }
        /// <summary>
        /// Dispose does nothing in this stub; Revit's options object frees its native memory on
        /// dispose.
        /// </summary>
        public void Dispose() { }
    }
}
