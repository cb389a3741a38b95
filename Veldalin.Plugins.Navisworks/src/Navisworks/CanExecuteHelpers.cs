/*
 * Shared predicates that the menu buttons' CanExecute methods combine to decide whether a button
 * is enabled. Most read global Navisworks state, or plugin records fetched by id and cast to their
 * concrete plugin types. IsAnyRenderFeatureShowing ORs the area, heat map, orient and isolate
 * checks.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Clash;
using Veldalin.Plugins.Navisworks.ClashManager.Area;
using Veldalin.Plugins.Navisworks.ClashManager.HeatMap;
using Veldalin.Plugins.Navisworks.ClashManager.Isolate;
using Veldalin.Plugins.Navisworks.ClashManager.Orient;
using Application = Autodesk.Navisworks.Api.Application;

namespace Veldalin.Plugins.Navisworks
{
    public static class CanExecuteHelpers
    {
        public static bool HasDocumentOpen()
        {
            // An open main document that has been cleared counts as no document.
            return Application.MainDocument != null && !Application.MainDocument.IsClear;
        }
        public static bool HasClashSelected()
        {
            var test = ClashDockPane.Resolve<ResultsTabVM>();
            return test != null &&
                test.SelectedItems.Count > 0;
        }
        public static bool HasModelItemSelected()
        {
            // MainDocument is read without a null check; CanExecuteOrient and
            // CanExecuteIsolateItems test HasDocumentOpen before calling this.
            return !Application.MainDocument.CurrentSelection.IsEmpty;
        }
        public static bool DocumentHasClashTests()
        {
            var documentClash = Application.MainDocument.GetClash();
            return documentClash != null && documentClash.TestsData.Tests.Count > 0;
        }
        public static bool IsAreaShowing()
        {
            return ((AreaRendererPlugin)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.AreaRenderer")).Showing;
        }
        public static bool IsHeatMapShowing()
        {
            return ((HeatMapPlugin)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.HeatMap.Render")).HeatMap.Showing;
        }
        public static bool IsOrientShowing()
        {
            return ((OrientPlugin)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.Orient")).IsShowing;
        }
        public static bool IsIsolateShowing()
        {
            return IsolateRenderer.isShowing;
        }
        public static bool IsAnyRenderFeatureShowing()
        {
            return IsAreaShowing() || IsHeatMapShowing() || IsOrientShowing() || IsIsolateShowing();
        }
        public static bool CanExecuteOrient()
        {
            // Order matters. A file id of 0 or no document disables Orient. With Orient on it
            // stays enabled, so it can be turned off. While isolating, a selection keeps it
            // enabled. Any other showing feature disables it, and otherwise a selection is
            // required.
            if (PluginHost.CurrentModelBIMFileId == 0) return false;
            if (!HasDocumentOpen()) { return false; }
            if (IsOrientShowing()) { return true; }
            var isModelItemSelected = HasModelItemSelected();
            if (IsIsolateShowing() && isModelItemSelected) { return true; }
            if (IsAnyRenderFeatureShowing()) { return false; }
            return isModelItemSelected;
        }
        public static bool CanExecuteIsolateItems()
        {
            if (PluginHost.CurrentModelBIMFileId == 0) return false;
            if (!HasDocumentOpen()) { return false; }
            // The isolation mode must be "items" or empty; any other mode disables this action
            // even when everything else would allow it.
            if (IsolateRenderer.currentlyIsolating != "items" && 
                (IsolateRenderer.currentlyIsolating != string.Empty)) 
            { return false; }
            // While isolating without Orient, the action stays enabled whatever the selection.
            if (IsIsolateShowing() && !IsOrientShowing()) { return true; }
            if (IsAnyRenderFeatureShowing()) { return false; }
            return HasModelItemSelected();
        }
    }
}
