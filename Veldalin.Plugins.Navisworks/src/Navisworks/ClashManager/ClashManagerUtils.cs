using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.DocumentParts;
using Autodesk.Windows;
using Newtonsoft.Json;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using Application = Autodesk.Navisworks.Api.Application;
using Color = Autodesk.Navisworks.Api.Color;
using Graphics = Autodesk.Navisworks.Api.Graphics;
using Point = System.Drawing.Point;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    /// <summary>Helpers the Clash Manager tools share: view and section box, ribbon tabs, clash and model lookups.</summary>
    internal static class ClashManagerUtils
    {
        private const string ClashManagerTabId = "Veldalin.Plugins.Navisworks.Clash.Tab";
        private const string ItemToolsTabId = "ID_RibbonTab_ItemTools";
        private const string VeldalinItemToolsPanelId = "Veldalin.Plugins.Navisworks.ItemTools.Panel";

        private static Document ActiveDocument => Application.ActiveDocument;

        #region Collections

        public static void AddIfNotNull<T>(this ICollection<T> collection, T item)
        {
            if (item != null)
            {
                collection.Add(item);
            }
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>Every element of type T in the visual tree below the element, depth first.</summary>
        public static IEnumerable<T> GetVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                {
                    yield return match;
                }

                foreach (var descendant in GetVisualChild<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>Orders by the key with digit runs compared as numbers, so "HotSpot 2" comes before "HotSpot 10".</summary>
        public static IEnumerable<T> OrderByNatural<T>(IEnumerable<T> items, Func<T, string> selector)
        {
            return items.OrderBy(x => Regex.Replace(selector(x) ?? string.Empty, @"\d+", m => m.Value.PadLeft(20, '0')), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The text cut to <paramref name="length"/> characters.</summary>
        public static string LimitStringToLength(string text, int length = 80)
        {
            return text == null || text.Length <= length ? text : text.Substring(0, length);
        }

        #endregion

        #region Models, sets and clashes

        public static Model GetRootModel(ModelItem item) => item?.Model;

        public static IEnumerable<Model> GetActiveDocumentModels() => ActiveDocument.Models;

        /// <summary>
        /// Each item of the clash selection as a named selection of itself and everything below it; none without a selection
        /// (the heat map's distillate of several tests).
        /// </summary>
        public static List<ExpandedSelection> ExpandClashSelection(ClashSelection selection)
        {
            return (selection?.Selection ?? new ModelItemCollection()).Select(item => new ExpandedSelection
            {
                Name = item.DisplayName,
                ModelItems = new ModelItemCollection(item.DescendantsAndSelf),
            }).ToList();
        }

        public static ModelItemCollection GetModelItemsFromSelectionSet(SelectionSet selectionSet)
        {
            return selectionSet.GetSelectedItems();
        }

        public static ModelItemCollection GetModelItemsFromSelectionSets(IEnumerable<SelectionSet> selectionSets)
        {
            return new ModelItemCollection(selectionSets.SelectMany(x => x.GetSelectedItems()).Distinct());
        }

        /// <summary>Every selection set in the collection, folders opened.</summary>
        public static List<SelectionSet> getAllSelectionSetsFlat(IEnumerable<SavedItem> items)
        {
            var sets = new List<SelectionSet>();
            foreach (var item in items)
            {
                if (item is SelectionSet set)
                {
                    sets.Add(set);
                }
                else if (item is GroupItem group)
                {
                    sets.AddRange(getAllSelectionSetsFlat(group.Children));
                }
            }

            return sets;
        }

        /// <summary>The test's clash results, those inside groups included.</summary>
        public static List<ClashResult> FlattenClashesInTest(ClashTest test)
        {
            return Flatten(test.Children).ToList();

            static IEnumerable<ClashResult> Flatten(IEnumerable<SavedItem> items) =>
                items.SelectMany(x => x is ClashResult result ? new[] { result } : x is GroupItem group ? Flatten(group.Children) : Enumerable.Empty<ClashResult>());
        }

        /// <summary>How many different models the clashes' items come from.</summary>
        public static int CountModelsInClashList(IEnumerable<ClashResultWorkingCopy> clashes)
        {
            return clashes.SelectMany(x => new[] { x.Item1RootModel, x.Item2RootModel }).Where(x => x != null).Distinct().Count();
        }

        public static BoundingBox3D GetBoundingBoxAroundClashes(IEnumerable<ClashResultWorkingCopy> clashes)
        {
            return clashes.Aggregate(new BoundingBox3D(), (box, clash) => box.Extend(clash.ClashResult.BoundingBox));
        }

        public static BoundingBox3D GetBoundingBoxAroundClashes(ClashGroupWorkingCopy group)
        {
            return GetBoundingBoxAroundClashes(group.ClashResults);
        }

        #endregion

        #region View

        public static double ConvertFeetToDocumentUnits(double feet)
        {
            return feet * UnitConversion.ScaleFactor(Units.Feet, ActiveDocument.Units);
        }

        /// <summary>The box grown by <paramref name="distance"/> on each side in X and Y.</summary>
        public static BoundingBox3D ExpandBoxXY(BoundingBox3D box, double distance)
        {
            return new BoundingBox3D(new Point3D(box.Min.X - distance, box.Min.Y - distance, box.Min.Z), new Point3D(box.Max.X + distance, box.Max.Y + distance, box.Max.Z));
        }

        public static void ZoomToBoundingBox(BoundingBox3D box)
        {
            if (box == null || box.IsEmpty)
            {
                return;
            }

            var viewpoint = ActiveDocument.CurrentViewpoint.CreateCopy();
            viewpoint.ZoomBox(box);
            ActiveDocument.CurrentViewpoint.CopyFrom(viewpoint);
        }

        public static void ZoomToModelItems(IEnumerable<ModelItem> items)
        {
            ZoomToBoundingBox(new ModelItemCollection(items).BoundingBox());
        }

        /// <summary>
        /// An orthographic copy of the viewpoint looking straight down, turned so that the settings' floor plan direction
        /// (North, North East...) points up the screen.
        /// </summary>
        public static Viewpoint GetFloorPlanViewpoint(DocumentCurrentViewpoint currentViewpoint)
        {
            var directions = new[] { "North", "North East", "East", "South East", "South", "South West", "West", "North West" };
            var index = Math.Max(0, Array.IndexOf(directions, SettingsModel.GetSettingsForActiveModel()?.FloorPlanDirection));
            // Looking down -Z with +Y up is the camera's own orientation; turning it clockwise by 45 degrees per step.
            var halfAngle = -index * Math.PI / 8;

            var viewpoint = currentViewpoint.CreateCopy();
            viewpoint.Projection = ViewpointProjection.Orthographic;
            viewpoint.Rotation = new Rotation3D(0, 0, Math.Sin(halfAngle), Math.Cos(halfAngle));
            return viewpoint;
        }

        public static void SetViewToOrthographicFloorPlan()
        {
            ActiveDocument.ActiveView.CopyViewpointFrom(GetFloorPlanViewpoint(ActiveDocument.CurrentViewpoint), ViewChange.JumpCut);
            ZoomToModelItems(ActiveDocument.Models.RootItems);
        }

        /// <summary>
        /// Clips the view to the box (Navisworks' section box); with <paramref name="expand"/> the box is first grown by the
        /// settings' isolate expansion. Returns the box applied.
        /// </summary>
        public static BoundingBox3D ApplySectionBox(BoundingBox3D box, bool expand)
        {
            if (expand)
            {
                var settings = SettingsModel.GetSettingsForActiveModel() ?? new SettingsModel();
                box = new BoundingBox3D(
                    new Point3D(box.Min.X - settings.IsolateXExpansion, box.Min.Y - settings.IsolateYExpansion, box.Min.Z - settings.IsolateZExpansion),
                    new Point3D(box.Max.X + settings.IsolateXExpansion, box.Max.Y + settings.IsolateYExpansion, box.Max.Z + settings.IsolateZExpansion));
            }

            var clipping = new AutodeskClippingPlanes
            {
                Enabled = true,
                Type = "ClipPlaneSet",
                Version = 1,
                OrientedBox = new AutodeskClippingBox
                {
                    Box = new[] { new[] { box.Min.X, box.Min.Y, box.Min.Z }, new[] { box.Max.X, box.Max.Y, box.Max.Z } },
                    Rotation = new[] { 0.0, 0.0, 0.0 },
                    Type = "BoundingBox3D",
                    Version = 1,
                },
            };

            ActiveDocument.ActiveView.SetClippingPlanes(JsonConvert.SerializeObject(clipping));
            return box;
        }

        /// <summary>The name, or the name with the lowest free " (n)" suffix when a saved viewpoint already has it.</summary>
        public static string MakeViewPointDisplayNameUnique(string name)
        {
            var names = new HashSet<string>(AllSavedItems(ActiveDocument.SavedViewpoints.RootItem).Select(x => x.DisplayName));
            var unique = name;
            for (var i = 2; names.Contains(unique); i++)
            {
                unique = $"{name} ({i})";
            }

            return unique;

            static IEnumerable<SavedItem> AllSavedItems(GroupItem group) =>
                group.Children.SelectMany(x => x is GroupItem child ? new[] { x }.Concat(AllSavedItems(child)) : new[] { x });
        }

        public static SavedViewpoint SetRememberHiddenAndColors(SavedViewpoint savedViewpoint)
        {
            savedViewpoint.RememberHidden = true;
            savedViewpoint.RememberColors = true;
            return savedViewpoint;
        }

        #endregion

        #region Overlay

        public static PointF[] ConvertRectangleToPoints(RectangleF rectangle)
        {
            return new[]
            {
                new PointF(rectangle.Left, rectangle.Top),
                new PointF(rectangle.Right, rectangle.Top),
                new PointF(rectangle.Right, rectangle.Bottom),
                new PointF(rectangle.Left, rectangle.Bottom),
            };
        }

        /// <summary>Draws the registered bitmap over its current screen area.</summary>
        public static void Bitmap(Graphics graphics, RegisteredBitmap bitmap, double alpha)
        {
            var area = bitmap.CurrentScreenArea;
            graphics.Bitmap(bitmap.AutodeskIndex, new Point2D(area.Left, area.Top), (uint)area.Width, (uint)area.Height, alpha);
        }

        #endregion

        #region Ribbon

        public static RibbonTab FindTab(string id) => ComponentManager.Ribbon?.FindTab(id);

        public static void AddTabToRibbon(RibbonTab tab)
        {
            if (tab != null && !ComponentManager.Ribbon.Tabs.Contains(tab))
            {
                ComponentManager.Ribbon.Tabs.Add(tab);
            }
        }

        public static void RemoveTabFromRibbon(RibbonTab tab)
        {
            if (tab != null)
            {
                ComponentManager.Ribbon.Tabs.Remove(tab);
            }
        }

        public static void ActivateRibbonTab(RibbonTab tab)
        {
            if (tab != null)
            {
                tab.IsVisible = true;
                ComponentManager.Ribbon.ActiveTab = tab;
            }
        }

        public static void EnableContextualTab(RibbonTab tab) => SetContextualTabEnabled(tab, true);

        public static void DisableContextualTab(RibbonTab tab) => SetContextualTabEnabled(tab, false);

        /// <summary>While a Clash Manager overlay is showing, its tab is the active one, so its tools stay at hand.</summary>
        public static void SetClashManagerContextualIfNeeded()
        {
            var tab = FindTab(ClashManagerTabId);
            if (tab != null && tab.IsVisible && CanExecuteHelpers.IsAnyRenderFeatureShowing())
            {
                ComponentManager.Ribbon.ActiveTab = tab;
            }
        }

        /// <summary>
        /// Puts the Clash Manager button with the id into a Veldalin panel of Navisworks' Item Tools tab, so it is at hand
        /// with a selection. False while the button or the tab does not exist yet.
        /// </summary>
        public static bool CopyButtonToVeldalinItemToolsPanel(string buttonId)
        {
            var button = ComponentManager.Ribbon?.FindTab(ClashManagerTabId)?.Panels.SelectMany(x => x.Source.Items).FirstOrDefault(x => x.Id == buttonId);
            var itemToolsTab = FindTab(ItemToolsTabId);
            if (button == null || itemToolsTab == null)
            {
                return false;
            }

            var panel = itemToolsTab.Panels.FirstOrDefault(x => x.Source.Id == VeldalinItemToolsPanelId);
            if (panel == null)
            {
                panel = new RibbonPanel { Source = new RibbonPanelSource { Id = VeldalinItemToolsPanelId, Title = "Veldalin" } };
                itemToolsTab.Panels.Add(panel);
            }

            if (!panel.Source.Items.Contains(button))
            {
                panel.Source.Items.Add(button);
            }

            return true;
        }

        private static void SetContextualTabEnabled(RibbonTab tab, bool enabled)
        {
            if (tab != null)
            {
                tab.IsEnabled = enabled;
            }
        }

        #endregion
    }
}
