/*
 * Binds ExportIfcSettings to an extensible storage schema with a fixed GUID and name. The
 * parameterless constructor builds an entity for writing, and the Element constructor reads one
 * from an element.
 */
namespace Veldalin.Plugins.Revit;

internal sealed class ExportIfcEntity : VeldalinExtensibleStorageEntity<ExportIfcSettings>
{
    public ExportIfcEntity()
    {
        
    }
    
    public ExportIfcEntity(Element element) : base(element)
    {
    }

    protected override Guid SchemaGuid { get; } = new("afbef4f7-44dd-4a25-a538-2a42f9334615");

    protected override string SchemaName { get; } = "ExportIfc";
}
