using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using CommunityToolkit.Diagnostics;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Base class for Veldalin extensible storage entities, i.e, wrappers around <see cref="Autodesk.Revit.DB.ExtensibleStorage.Entity"/>
/// implementation where the schema is defined by a Veldalin plugin e.g., schedule header state in Schedules plugin.
/// </summary>
internal abstract class VeldalinExtensibleStorageEntity : IDisposable
{
    protected readonly Entity _entity;

    private bool _disposedValue;

    protected abstract Guid SchemaGuid { get; }

    protected abstract string SchemaName { get; }

    /// <summary>
    /// Creates the schema used by the Veldalin plugin.
    /// Expected to call <see cref="SchemaBuilder.SetReadAccessLevel(AccessLevel)"/> to use <see cref="AccessLevel.Application"/> as
    /// the read access level to work around what appears to be a bug in the implementation of <see cref="AccessLevel.Public"/> access.
    /// </summary>
    protected abstract Schema CreateSchema();

    protected VeldalinExtensibleStorageEntity()
    {
        // This runs before the derived constructor body, so SchemaGuid and CreateSchema overrides
        // must not rely on derived instance state.
        var schema = GetSchema(create: true);

        _entity = new Entity(schema);
    }

    protected VeldalinExtensibleStorageEntity(Element element)
    {
        var schema = GetSchema(create: true);

        Guard.IsNotNull(schema);

        var entity = element.GetEntity(schema);

        _entity = entity.IsValid() ? entity : new Entity(schema);
    }

    public void Dispose()
    {
        // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                _entity?.Dispose();
            }

            // Set even when not disposing, so later calls do nothing.
            _disposedValue = true;
        }
    }

    /// <summary>
    /// Retrieves the schema for the entity using the schema id.
    /// </summary>
    protected Schema? GetSchema(bool create = false)
    {
        // Lookup finds a schema only if it is already registered in this session; otherwise it
        // yields null, and a new one is built only when create is true.
        var schema = Schema.Lookup(SchemaGuid);

        if (create && schema is null)
        {
            schema = CreateSchema();
        }

        return schema;
    }

    private Entity ToEntity()
    {
        return _entity;
    }

    /// <summary>
    /// Lets the wrapper be passed wherever an Entity is expected; it hands out the same instance
    /// this wrapper disposes.
    /// </summary>
    public static implicit operator Entity(VeldalinExtensibleStorageEntity entity)
    {
        return entity.ToEntity();
    }
}
