/*
 * Stores a single string, the document's file URL, in an extensible storage entity under a fixed
 * schema. The property reads and writes the field through the base class entity, and CreateSchema
 * defines that field.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Veldalin.Plugins.Revit;

internal sealed class FileUrlEntity : VeldalinExtensibleStorageEntity
{
    private const string FileUrlField = "FileUrl";

    public FileUrlEntity()
    {
        
    }
    
    public FileUrlEntity(Element element) : base(element)
    {
    }

    protected override Guid SchemaGuid { get; } = new("0c3aae7a-c0e2-422e-a0d7-74ba5e4cd61c");

    protected override string SchemaName { get; } = "VeldalinFileUrl";

    public string FileUrl
    {
        get => _entity.Get<string>(FileUrlField);
        set => _entity.Set(FileUrlField, value);
    }

    protected override Schema CreateSchema()
    {
        // Vendor-level read and write access limits the entity to add-ins registered under the
        // same vendor id.
        using var schemaBuilder = new SchemaBuilder(SchemaGuid)
            .SetApplicationGUID(PluginHost.ApplicationId)
            .SetVendorId("PRCR")
            .SetSchemaName(SchemaName)
            .SetReadAccessLevel(AccessLevel.Vendor)
            .SetWriteAccessLevel(AccessLevel.Vendor);
        // This literal must match FileUrlField, or the property getter and setter will address a
        // field the schema does not have.
        schemaBuilder.AddSimpleField("FileUrl", typeof(string));
        return schemaBuilder.Finish();
    }
}
