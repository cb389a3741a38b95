/*
 * JSON models for the plugin's export settings. OptIn serialization means only members marked
 * JsonProperty are written or read. The export settings classes can also be built from
 * SaveSettings, and those constructors use the same key names and the same fallback values as the
 * property initializers, so a missing key gives the same result as a freshly constructed object.
 */
using Newtonsoft.Json;

namespace Veldalin.Plugins.Revit;

[JsonObject(MemberSerialization.OptIn)]
internal class RevitSettings
{
    [JsonProperty(PropertyName = "exportIFC")]
    public ExportIfcSettings ExportIFC { get; set; } = null!;

    [JsonProperty(PropertyName = "exportNWC")]
    public ExportNwcSettings ExportNWC { get; set; } = null!;
}

[JsonObject(MemberSerialization.OptIn)]
internal class ExportIfcSettings
{
    /// <summary>
    /// Leaves every property at its initializer default, as used when no stored settings can be
    /// read.
    /// </summary>
    public ExportIfcSettings()
    {
        
    }
    
    public ExportIfcSettings(SaveSettings settings)
    {
        ExportBaseQuantities = settings.GetValue("exportBaseQuantities", true);
        ExportIFCCommonPropertySets = settings.GetValue("exportIFCCommonPropertySets", true);
        // The fallback of 1 matches the initializer below and becomes the SpaceBoundaryLevel
        // passed to the IFC exporter.
        SpaceBoundaryLevel = settings.GetValue("spaceBoundaryLevel", 1);
        WallAndColumnSplitting = settings.GetValue("wallAndColumnSplitting", false);
    }
        
    [JsonProperty(PropertyName = "exportBaseQuantities")]
    public bool ExportBaseQuantities { get; set; } = true;
    
    [JsonProperty(PropertyName = "exportIFCCommonPropertySets")]
    public bool ExportIFCCommonPropertySets { get; set; } = true;
    
    [JsonProperty(PropertyName = "spaceBoundaryLevel")]
    public int SpaceBoundaryLevel { get; set; } = 1;

    [JsonProperty(PropertyName = "wallAndColumnSplitting")]
    public bool WallAndColumnSplitting { get; set; }
}

[JsonObject(MemberSerialization.OptIn)]
internal class ExportNwcSettings
{
    public ExportNwcSettings()
    {
        
    }
    
    public ExportNwcSettings(SaveSettings settings)
    {
        ConvertElementProperties = settings.GetValue("convertElementProperties", true);
        ConvertLights = settings.GetValue("convertLights", false);
        ConvertLinkedCADFormats = settings.GetValue("convertLinkedCADFormats", false);
        // Kept as a string; ExportNWC treats only "shared" as shared coordinates and anything else
        // as internal.
        Coordinates = settings.GetValue("coordinates", "internal");
        DivideFileIntoLevels = settings.GetValue("divideFileIntoLevels", false);
        ExportLinks = settings.GetValue("exportLinks", false);
        ExportParts = settings.GetValue("exportParts", false);
        ExportRoomAsAttribute = settings.GetValue("exportRoomAsAttribute", true);
        ExportRoomGeometry = settings.GetValue("exportRoomGeometry", false);
        ExportUrls = settings.GetValue("exportUrls", false);
        FindMissingMaterials = settings.GetValue("findMissingMaterials", true);
    }

    [JsonProperty(PropertyName = "convertElementProperties")]
    public bool ConvertElementProperties { get; set; } = true;
    
    [JsonProperty(PropertyName = "convertLights")]
    public bool ConvertLights { get; set; }
    
    [JsonProperty(PropertyName = "convertLinkedCADFormats")]
    public bool ConvertLinkedCADFormats { get; set; }
    
    /// <summary>
    /// The default "internal" selects internal coordinates when exporting.
    /// </summary>
    [JsonProperty(PropertyName = "coordinates")]
    public string Coordinates { get; set; } = "internal";
    
    [JsonProperty(PropertyName = "divideFileIntoLevels")]
    public bool DivideFileIntoLevels { get; set; }
    
    [JsonProperty(PropertyName = "exportLinks")]
    public bool ExportLinks { get; set; }
    
    [JsonProperty(PropertyName = "exportParts")]
    public bool ExportParts { get; set; }
    
    [JsonProperty(PropertyName = "exportRoomAsAttribute")]
    public bool ExportRoomAsAttribute { get; set; } = true;
    
    [JsonProperty(PropertyName = "exportRoomGeometry")]
    public bool ExportRoomGeometry { get; set; }
    
    [JsonProperty(PropertyName = "exportUrls")]
    public bool ExportUrls { get; set; }
    
    [JsonProperty(PropertyName = "findMissingMaterials")]
    public bool FindMissingMaterials { get; set; } = true;
}
