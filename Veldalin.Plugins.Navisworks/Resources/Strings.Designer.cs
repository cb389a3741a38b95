// Strongly typed access to Strings.resx (what Visual Studio's resource generator writes; kept in source so the WPF
// markup pass, which compiles before resources are generated, sees it too).
using System.Globalization;
using System.Resources;

namespace Veldalin.Plugins.Resources
{
    internal static class Strings
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager => _resourceManager ??= new ResourceManager("Veldalin.Plugins.Resources.Strings", typeof(Strings).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string ApplicationMenuButtonExport => ResourceManager.GetString("ApplicationMenuButtonExport", Culture);
        internal static string ApplicationMenuButtonExportDescription => ResourceManager.GetString("ApplicationMenuButtonExportDescription", Culture);
        internal static string ApplicationMenuButtonOpen => ResourceManager.GetString("ApplicationMenuButtonOpen", Culture);
        internal static string ApplicationMenuButtonOpenDescription => ResourceManager.GetString("ApplicationMenuButtonOpenDescription", Culture);
        internal static string ClashRibbonButtonAreaList => ResourceManager.GetString("ClashRibbonButtonAreaList", Culture);
        internal static string ClashRibbonButtonAreaListToolTip => ResourceManager.GetString("ClashRibbonButtonAreaListToolTip", Culture);
        internal static string ClashRibbonButtonCreateArea => ResourceManager.GetString("ClashRibbonButtonCreateArea", Culture);
        internal static string ClashRibbonButtonCreateAreaToolTip => ResourceManager.GetString("ClashRibbonButtonCreateAreaToolTip", Culture);
        internal static string ClashRibbonButtonCreateIssue => ResourceManager.GetString("ClashRibbonButtonCreateIssue", Culture);
        internal static string ClashRibbonButtonCreateIssueToolTip => ResourceManager.GetString("ClashRibbonButtonCreateIssueToolTip", Culture);
        internal static string ClashRibbonButtonDistill => ResourceManager.GetString("ClashRibbonButtonDistill", Culture);
        internal static string ClashRibbonButtonDistillToolTip => ResourceManager.GetString("ClashRibbonButtonDistillToolTip", Culture);
        internal static string ClashRibbonButtonHeatmap => ResourceManager.GetString("ClashRibbonButtonHeatmap", Culture);
        internal static string ClashRibbonButtonHeatmapToolTip => ResourceManager.GetString("ClashRibbonButtonHeatmapToolTip", Culture);
        internal static string ClashRibbonButtonIsolateClash => ResourceManager.GetString("ClashRibbonButtonIsolateClash", Culture);
        internal static string ClashRibbonButtonIsolateClashToolTip => ResourceManager.GetString("ClashRibbonButtonIsolateClashToolTip", Culture);
        internal static string ClashRibbonButtonIsolateItem => ResourceManager.GetString("ClashRibbonButtonIsolateItem", Culture);
        internal static string ClashRibbonButtonIsolateItemToolTip => ResourceManager.GetString("ClashRibbonButtonIsolateItemToolTip", Culture);
        internal static string ClashRibbonButtonOrient => ResourceManager.GetString("ClashRibbonButtonOrient", Culture);
        internal static string ClashRibbonButtonOrientToolTip => ResourceManager.GetString("ClashRibbonButtonOrientToolTip", Culture);
        internal static string ClashRibbonButtonRename => ResourceManager.GetString("ClashRibbonButtonRename", Culture);
        internal static string ClashRibbonButtonRenameToolTip => ResourceManager.GetString("ClashRibbonButtonRenameToolTip", Culture);
        internal static string ClashRibbonButtonSettings => ResourceManager.GetString("ClashRibbonButtonSettings", Culture);
        internal static string ClashRibbonButtonSettingsToolTip => ResourceManager.GetString("ClashRibbonButtonSettingsToolTip", Culture);
        internal static string ClashRibbonButtonShortcuts => ResourceManager.GetString("ClashRibbonButtonShortcuts", Culture);
        internal static string ClashRibbonButtonShortcutsToolTip => ResourceManager.GetString("ClashRibbonButtonShortcutsToolTip", Culture);
        internal static string ClashRibbonButtonSyncIssueChanges => ResourceManager.GetString("ClashRibbonButtonSyncIssueChanges", Culture);
        internal static string ClashRibbonButtonSyncIssueChangesToolTip => ResourceManager.GetString("ClashRibbonButtonSyncIssueChangesToolTip", Culture);
        internal static string ClashRibbonButtonViewpoints => ResourceManager.GetString("ClashRibbonButtonViewpoints", Culture);
        internal static string ClashRibbonButtonViewpointsToolTip => ResourceManager.GetString("ClashRibbonButtonViewpointsToolTip", Culture);
        internal static string ClashRibbonPanelAreas => ResourceManager.GetString("ClashRibbonPanelAreas", Culture);
        internal static string ClashRibbonPanelClashTools => ResourceManager.GetString("ClashRibbonPanelClashTools", Culture);
        internal static string ClashRibbonPanelCoordinationIssues => ResourceManager.GetString("ClashRibbonPanelCoordinationIssues", Culture);
        internal static string ClashRibbonPanelItemTools => ResourceManager.GetString("ClashRibbonPanelItemTools", Culture);
        internal static string ClashRibbonPanelSettings => ResourceManager.GetString("ClashRibbonPanelSettings", Culture);
        internal static string ClashRibbonTabName => ResourceManager.GetString("ClashRibbonTabName", Culture);
        internal static string DownloadingFile => ResourceManager.GetString("DownloadingFile", Culture);
        internal static string Exporting => ResourceManager.GetString("Exporting", Culture);
        internal static string IsolateRibbonButtonIsolateDisable => ResourceManager.GetString("IsolateRibbonButtonIsolateDisable", Culture);
        internal static string IsolateRibbonButtonIsolateDisableToolTip => ResourceManager.GetString("IsolateRibbonButtonIsolateDisableToolTip", Culture);
        internal static string IsolateRibbonButtonSaveIsolateViewpoint => ResourceManager.GetString("IsolateRibbonButtonSaveIsolateViewpoint", Culture);
        internal static string IsolateRibbonButtonSaveIsolateViewpointToolTip => ResourceManager.GetString("IsolateRibbonButtonSaveIsolateViewpointToolTip", Culture);
        internal static string IsolateRibbonButtonToggleSectionHandles => ResourceManager.GetString("IsolateRibbonButtonToggleSectionHandles", Culture);
        internal static string IsolateRibbonButtonToggleSectionHandlesToolTip => ResourceManager.GetString("IsolateRibbonButtonToggleSectionHandlesToolTip", Culture);
        internal static string IsolateRibbonButtonZoomBox => ResourceManager.GetString("IsolateRibbonButtonZoomBox", Culture);
        internal static string IsolateRibbonButtonZoomBoxToolTip => ResourceManager.GetString("IsolateRibbonButtonZoomBoxToolTip", Culture);
        internal static string IsolateRibbonPanelIsolateTools => ResourceManager.GetString("IsolateRibbonPanelIsolateTools", Culture);
        internal static string IsolateRibbonTabName => ResourceManager.GetString("IsolateRibbonTabName", Culture);
        internal static string LoginRequiredForSaveText => ResourceManager.GetString("LoginRequiredForSaveText", Culture);
        internal static string LoginRequiredForSaveTitle => ResourceManager.GetString("LoginRequiredForSaveTitle", Culture);
        internal static string LogoutPromptText => ResourceManager.GetString("LogoutPromptText", Culture);
        internal static string LogoutPromptTitle => ResourceManager.GetString("LogoutPromptTitle", Culture);
        internal static string PanelTitleFileInfo => ResourceManager.GetString("PanelTitleFileInfo", Culture);
        internal static string PanelTitleGrids => ResourceManager.GetString("PanelTitleGrids", Culture);
        internal static string PanelTitleInsights => ResourceManager.GetString("PanelTitleInsights", Culture);
        internal static string PanelTitleIssues => ResourceManager.GetString("PanelTitleIssues", Culture);
        internal static string PanelTitleLocations => ResourceManager.GetString("PanelTitleLocations", Culture);
        internal static string RateLimitMessage => ResourceManager.GetString("RateLimitMessage", Culture);
        internal static string RateLimitTitle => ResourceManager.GetString("RateLimitTitle", Culture);
        internal static string RibbonButtonAppend => ResourceManager.GetString("RibbonButtonAppend", Culture);
        internal static string RibbonButtonAppendFromVeldalin => ResourceManager.GetString("RibbonButtonAppendFromVeldalin", Culture);
        internal static string RibbonButtonAppendToolTip => ResourceManager.GetString("RibbonButtonAppendToolTip", Culture);
        internal static string RibbonButtonExport => ResourceManager.GetString("RibbonButtonExport", Culture);
        internal static string RibbonButtonExportToolTip => ResourceManager.GetString("RibbonButtonExportToolTip", Culture);
        internal static string RibbonButtonFileInfo => ResourceManager.GetString("RibbonButtonFileInfo", Culture);
        internal static string RibbonButtonFromVeldalin => ResourceManager.GetString("RibbonButtonFromVeldalin", Culture);
        internal static string RibbonButtonGrids => ResourceManager.GetString("RibbonButtonGrids", Culture);
        internal static string RibbonButtonGridsHelpUrl => ResourceManager.GetString("RibbonButtonGridsHelpUrl", Culture);
        internal static string RibbonButtonGridsTooltip => ResourceManager.GetString("RibbonButtonGridsTooltip", Culture);
        internal static string RibbonButtonInsights => ResourceManager.GetString("RibbonButtonInsights", Culture);
        internal static string RibbonButtonInsightsToolTip => ResourceManager.GetString("RibbonButtonInsightsToolTip", Culture);
        internal static string RibbonButtonIssues => ResourceManager.GetString("RibbonButtonIssues", Culture);
        internal static string RibbonButtonLink => ResourceManager.GetString("RibbonButtonLink", Culture);
        internal static string RibbonButtonLocations => ResourceManager.GetString("RibbonButtonLocations", Culture);
        internal static string RibbonButtonOpen => ResourceManager.GetString("RibbonButtonOpen", Culture);
        internal static string RibbonButtonOpenToolTip => ResourceManager.GetString("RibbonButtonOpenToolTip", Culture);
        internal static string RibbonButtonSave => ResourceManager.GetString("RibbonButtonSave", Culture);
        internal static string RibbonButtonSaveAs => ResourceManager.GetString("RibbonButtonSaveAs", Culture);
        internal static string RibbonButtonSaveToolTip => ResourceManager.GetString("RibbonButtonSaveToolTip", Culture);
        internal static string RibbonPanelDocuments => ResourceManager.GetString("RibbonPanelDocuments", Culture);
        internal static string RibbonPanelExport => ResourceManager.GetString("RibbonPanelExport", Culture);
        internal static string RibbonPanelInsights => ResourceManager.GetString("RibbonPanelInsights", Culture);
        internal static string RibbonPanelIssues => ResourceManager.GetString("RibbonPanelIssues", Culture);
        internal static string RibbonTabName => ResourceManager.GetString("RibbonTabName", Culture);
        internal static string Saving => ResourceManager.GetString("Saving", Culture);
        internal static string StatusConnected => ResourceManager.GetString("StatusConnected", Culture);
        internal static string StatusDisconnected => ResourceManager.GetString("StatusDisconnected", Culture);
        internal static string StatusModelUpdate => ResourceManager.GetString("StatusModelUpdate", Culture);
        internal static string StatusPluginUpdate => ResourceManager.GetString("StatusPluginUpdate", Culture);
        internal static string StatusRateLimited => ResourceManager.GetString("StatusRateLimited", Culture);
        internal static string TransactionCreateIsometricView => ResourceManager.GetString("TransactionCreateIsometricView", Culture);
        internal static string TransactionExportIfc => ResourceManager.GetString("TransactionExportIfc", Culture);
        internal static string TransactionHideSectionBox => ResourceManager.GetString("TransactionHideSectionBox", Culture);
        internal static string TransactionLinkDwg => ResourceManager.GetString("TransactionLinkDwg", Culture);
        internal static string TransactionLinkIfc => ResourceManager.GetString("TransactionLinkIfc", Culture);
        internal static string TransactionLinkRvt => ResourceManager.GetString("TransactionLinkRvt", Culture);
        internal static string TransactionResetSectionBox => ResourceManager.GetString("TransactionResetSectionBox", Culture);
        internal static string TransactionSetOrthoginalCamera => ResourceManager.GetString("TransactionSetOrthoginalCamera", Culture);
        internal static string TransactionSetPerspectiveCamera => ResourceManager.GetString("TransactionSetPerspectiveCamera", Culture);
        internal static string TransactionSetSectionBox => ResourceManager.GetString("TransactionSetSectionBox", Culture);
        internal static string TransactionSetViewDirection => ResourceManager.GetString("TransactionSetViewDirection", Culture);
        internal static string TransactionSetViewOrigin => ResourceManager.GetString("TransactionSetViewOrigin", Culture);
        internal static string TransactionShowSectionBox => ResourceManager.GetString("TransactionShowSectionBox", Culture);
        internal static string TransactionUpdateProjectInformation => ResourceManager.GetString("TransactionUpdateProjectInformation", Culture);
        internal static string UpdateFolderDescription => ResourceManager.GetString("UpdateFolderDescription", Culture);
    }
}
