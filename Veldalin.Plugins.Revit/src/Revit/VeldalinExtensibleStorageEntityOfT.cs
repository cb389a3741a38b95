using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Represents an entity that can be stored in Revit's extensible storage.
/// </summary>
/// <typeparam name="T">The type of the entity.</typeparam>
internal abstract class VeldalinExtensibleStorageEntity<T> : VeldalinExtensibleStorageEntity
{
    /// <summary>
    /// Gets or sets the entity.
    /// </summary>
    public T Entity
    {
        // The field holds JSON text, so each read deserializes a new copy; changes to that copy
        // are not stored until the value is assigned back through the setter.
        get => JsonConvert.DeserializeObject<T>(_entity.Get<string>("Entity"));
        set
        {
            string serialized = JsonConvert.SerializeObject(value);
            _entity.Set("Entity", serialized);
        }
    }

    /// <inheritdoc />
    protected VeldalinExtensibleStorageEntity() { }

    /// <inheritdoc />
    protected VeldalinExtensibleStorageEntity(Element element) : base(element) { }

    /// <inheritdoc />
    protected override Schema CreateSchema()
    {
        using SchemaBuilder builder = new SchemaBuilder(SchemaGuid);
        // Read and write access are both limited to the vendor level, tied to this vendor id and
        // application GUID.
        builder.SetApplicationGUID(PluginHost.ApplicationId)
               .SetVendorId("PRCR")
               .SetSchemaName(SchemaName)
               .SetReadAccessLevel(AccessLevel.Vendor)
               .SetWriteAccessLevel(AccessLevel.Vendor);
        // The field name must match the "Entity" key used by the getter and setter.
        builder.AddSimpleField("Entity", typeof(string));
        return builder.Finish();
    }
}
