// Stand-in for Autodesk.Revit.DB.ExtensibleStorage (RevitAPI.dll ships with Revit; not served): only the members the
// plug-in calls. Schemas live in a session-wide registry; an entity is a map of field values kept on its element.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public = 1, Vendor = 2, Application = 3 }

    public class Field
    {
        internal Field(string fieldName, Type valueType) { FieldName = fieldName; ValueType = valueType; }
        public string FieldName { get; }
        public Type ValueType { get; }
    }

    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> Registry = new();
        private readonly List<Field> _fields;

        private Schema(SchemaBuilder builder)
        {
            GUID = builder.Guid;
            SchemaName = builder.Name;
            VendorId = builder.VendorId;
            ApplicationGUID = builder.ApplicationGuid;
            ReadAccessLevel = builder.ReadAccess;
            WriteAccessLevel = builder.WriteAccess;
            _fields = builder.Fields.ToList();
        }

        public Guid GUID { get; }
        public string SchemaName { get; }
        public string VendorId { get; }
        public Guid ApplicationGUID { get; }
        public AccessLevel ReadAccessLevel { get; }
        public AccessLevel WriteAccessLevel { get; }

        public static Schema Lookup(Guid guid) => Registry.TryGetValue(guid, out var schema) ? schema : null;
        public static IList<Schema> ListSchemas() => Registry.Values.ToList();
        public IList<Field> ListFields() => _fields.ToList();
        public Field GetField(string name) => _fields.FirstOrDefault(x => x.FieldName == name);

        internal static Schema Register(SchemaBuilder builder)
        {
            if (Registry.ContainsKey(builder.Guid)) throw new InvalidOperationException("A schema with this GUID already exists.");
            return Registry[builder.Guid] = new Schema(builder);
        }
    }

    public class FieldBuilder { }

    public class SchemaBuilder : IDisposable
    {
        public SchemaBuilder(Guid guid) => Guid = guid;

        internal Guid Guid { get; }
        internal string Name { get; private set; }
        internal string VendorId { get; private set; }
        internal Guid ApplicationGuid { get; private set; }
        internal AccessLevel ReadAccess { get; private set; } = AccessLevel.Public;
        internal AccessLevel WriteAccess { get; private set; } = AccessLevel.Public;
        internal List<Field> Fields { get; } = new();

        public SchemaBuilder SetSchemaName(string schemaName) { Name = schemaName; return this; }
        public SchemaBuilder SetVendorId(string vendorId) { VendorId = vendorId; return this; }
        public SchemaBuilder SetApplicationGUID(Guid applicationGUID) { ApplicationGuid = applicationGUID; return this; }
        public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel) { ReadAccess = readAccessLevel; return this; }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel) { WriteAccess = writeAccessLevel; return this; }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            if (Fields.Any(x => x.FieldName == fieldName)) throw new ArgumentException("The field already exists.", nameof(fieldName));
            // Any field type is accepted here; Revit's AddSimpleField throws an ArgumentException
            // for a type outside its supported set, such as a list or a class of the add-in's own.
            Fields.Add(new Field(fieldName, fieldType));
            return new FieldBuilder();
        }

        public Schema Finish()
        {
            if (string.IsNullOrEmpty(Name)) throw new InvalidOperationException("The schema has no name.");
            return Schema.Register(this);
        }

        /// <summary>
        /// Releases nothing here; in Revit, Dispose frees the builder's native object.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>An entity without a schema is invalid; reading a field from it throws, as in Revit.</summary>
    public class Entity : IDisposable
    {
        public Entity() { }
        public Entity(Schema schema) => Schema = schema;

        public Schema Schema { get; }
        internal Dictionary<string, object> Values { get; } = new();

        public bool IsValid() => Schema is not null;

        /// <summary>An unset string field reads as an empty string, other unset fields as their default.</summary>
        public T Get<T>(string fieldName)
        {
            var field = CheckField(fieldName, typeof(T));
            return Values.TryGetValue(field.FieldName, out var value) ? (T)value : typeof(T) == typeof(string) ? (T)(object)string.Empty : default;
        }

        public void Set<T>(string fieldName, T value) => Values[CheckField(fieldName, typeof(T)).FieldName] = value;

        internal Entity Copy()
        {
            var copy = new Entity(Schema);
            foreach (var (key, value) in Values) copy.Values[key] = value;
            return copy;
        }

        public void Dispose() { }

        private Field CheckField(string fieldName, Type type)
        {
            if (!IsValid()) throw new InvalidOperationException("The entity is not valid.");
            var field = Schema.GetField(fieldName) ?? throw new ArgumentException($"The schema has no field '{fieldName}'.", nameof(fieldName));
            if (field.ValueType != type) throw new InvalidOperationException($"The field '{fieldName}' holds {field.ValueType.Name}, not {type.Name}.");
            return field;
        }
    }
}
