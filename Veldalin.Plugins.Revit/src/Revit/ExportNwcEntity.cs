/*
 * Binds ExportNwcSettings to an extensible storage schema with a fixed GUID and name. The
 * parameterless constructor builds an entity for writing, and the Element constructor reads one
 * from an element.
 */
namespace Veldalin.Plugins.Revit;

internal sealed class ExportNwcEntity : VeldalinExtensibleStorageEntity<ExportNwcSettings>
{
    public ExportNwcEntity()
    {
        
    }
    
    public ExportNwcEntity(Element element) : base(element)
    {
    }

    protected override Guid SchemaGuid { get; } = new("1aa59a34-5654-4b0f-b12b-54df299d9468");

    protected override string SchemaName { get; } = "ExportNwc";
}
