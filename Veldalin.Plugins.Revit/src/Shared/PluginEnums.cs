namespace Veldalin.Plugins;

/// <summary>Result of a native save or export.</summary>
public enum SaveResult
{
    Success,
    Error,
    UploadFailed,
    InsufficientPermissions,
    NotImplemented,
    InvalidView,
    WrongUser,
}

/// <summary>What a cloud item's parent is.</summary>
public enum FileParentType
{
    File,
    Folder,
    Project,
}

public enum PanelType
{
    FileInfo,
    Issues,
    Grids,
    Insights,
    Locations,
}

/// <summary>The feature flags FeatureFlagManager broadcasts (one name for all three plug-ins).</summary>
public enum FeatureFlag
{
    Unknown,
    AutoRefreshToken,
    CoordinationIssues,
    ExportGrids,
    ExportLocations,
    ExportModels,
    VeldalinInsights,
    RevitLink,
}

public enum ProductType
{
    AutoCAD,
    Navisworks,
    Revit,
}

public enum PluginEnvironment
{
    Development,
    Production,
    Staging,
}

public enum AppTheme
{
    Light,
    Dark,
}
