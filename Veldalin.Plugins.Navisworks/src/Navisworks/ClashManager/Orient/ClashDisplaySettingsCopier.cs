/*
 * Keeps a copy of five clash highlighter display flags so they can be turned off and later
 * restored. SaveCurrentSettings must run before ApplySavedSettings, since the saved flags start as
 * false. Each method looks up the highlighter of the active state afresh.
 */
using Autodesk.Navisworks.Api.Interop;
using Autodesk.Navisworks.Api;

namespace Veldalin.Plugins.Navisworks.ClashManager.Orient
{
    public class ClashDisplaySettingsCopier
    {
        private bool SavedAutoLoadSetting { get; set; }
        private bool SavedAutoZoomSetting { get; set; }
        private bool SavedDimOtherSetting { get; set; }
        private bool SavedHideOtherSetting {  get; set; }
        private bool SavedAutoSaveSetting { get; set; }
        
        public ClashDisplaySettingsCopier()
        {

        }

        public void SaveCurrentSettings()
        {
            // Reads the flags of the clash result highlighter tied to the active state.
            var highlighter = LcClClashResultHighlighter.GetInstance(LcOpState.GetActiveInstance());
            SavedAutoLoadSetting = highlighter.DisplaySettings.AutoLoad;
            SavedAutoZoomSetting = highlighter.DisplaySettings.AutoZoom;
            SavedDimOtherSetting = highlighter.DisplaySettings.DimOther;
            SavedHideOtherSetting = highlighter.DisplaySettings.HideOther;
            SavedAutoSaveSetting = highlighter.DisplaySettings.AutoSave;
        }

        /// <summary>
        /// Prevents automatic viewpoint change.
        /// </summary>
        public void ApplyDisableClashViewpointSettings()
        {
            var highlighter = LcClClashResultHighlighter.GetInstance(LcOpState.GetActiveInstance());
            // AutoSave is left as it is; only the four flags that load, zoom, dim or hide are
            // cleared.
            highlighter.DisplaySettings.AutoLoad = false;
            highlighter.DisplaySettings.AutoZoom = false;
            highlighter.DisplaySettings.DimOther = false;
            highlighter.DisplaySettings.HideOther = false;
        }

        public void ApplySavedSettings()
        {
            var highlighter = LcClClashResultHighlighter.GetInstance(LcOpState.GetActiveInstance());
            // Writes back all five flags, including AutoSave, which the disable step did not
            // touch.
            highlighter.DisplaySettings.AutoLoad = SavedAutoLoadSetting;
            highlighter.DisplaySettings.AutoZoom = SavedAutoZoomSetting;
            highlighter.DisplaySettings.DimOther = SavedDimOtherSetting;
            highlighter.DisplaySettings.HideOther = SavedHideOtherSetting;
            highlighter.DisplaySettings.AutoSave = SavedAutoSaveSetting;
        }
    }
}
