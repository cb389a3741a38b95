// Stand-in for LaunchDarkly.Sdk (LaunchDarkly client SDK; not served): contexts and values, only the members the plug-ins call.
using System.Collections.Generic;
using System.Linq;

namespace LaunchDarkly.Sdk
{
    public readonly struct ContextKind
    {
        private ContextKind(string value) => Value = value;

        public string Value { get; }

        public static ContextKind Default => new ContextKind("user");

        public static ContextKind Of(string value) => new ContextKind(value);

        public override string ToString() => Value;
    }

    public readonly struct LdValue
    {
        private readonly object _value;

        private LdValue(object value) => _value = value;

        public bool AsBool => _value is bool b && b;

        public static LdValue Of(bool value) => new LdValue(value);

        /// <summary>
        /// A bool prints as True or False here, where the SDK gives its lowercase JSON form.
        /// </summary>
        public override string ToString() => _value?.ToString() ?? "null";
    }

    public sealed class Context
    {
        private Context(string key, ContextKind kind, bool anonymous, string name, IReadOnlyDictionary<string, object> attributes, IReadOnlyList<Context> multiple)
        {
            Key = key;
            Kind = kind;
            Anonymous = anonymous;
            Name = name;
            Attributes = attributes;
            MultiKindContexts = multiple;
        }

        public string Key { get; }
        public ContextKind Kind { get; }
        public bool Anonymous { get; }
        public string Name { get; }
        public IReadOnlyDictionary<string, object> Attributes { get; }
        public IReadOnlyList<Context> MultiKindContexts { get; }
        public bool Multiple => MultiKindContexts.Count > 0;

        public static ContextBuilder Builder(string key) => new ContextBuilder(key);

        public static ContextMultiBuilder MultiBuilder() => new ContextMultiBuilder();

        public sealed class ContextBuilder
        {
            private readonly string _key;
            private readonly Dictionary<string, object> _attributes = new Dictionary<string, object>();
            private ContextKind _kind = ContextKind.Default;
            private bool _anonymous;
            private string _name;

            internal ContextBuilder(string key) => _key = key;

            public ContextBuilder Kind(ContextKind kind) { _kind = kind; return this; }
            public ContextBuilder Anonymous(bool anonymous) { _anonymous = anonymous; return this; }
            public ContextBuilder Name(string name) { _name = name; return this; }
            public ContextBuilder Set(string attribute, string value) { _attributes[attribute] = value; return this; }
            public ContextBuilder Set(string attribute, long value) { _attributes[attribute] = value; return this; }
            public ContextBuilder Set(string attribute, bool value) { _attributes[attribute] = value; return this; }
            public ContextBuilder Set(string attribute, double value) { _attributes[attribute] = value; return this; }

            public Context Build() => new Context(_key, _kind, _anonymous, _name, new Dictionary<string, object>(_attributes), new Context[0]);
        }

        public sealed class ContextMultiBuilder
        {
            private readonly List<Context> _contexts = new List<Context>();

            internal ContextMultiBuilder() { }

            public ContextMultiBuilder Add(Context context) { _contexts.Add(context); return this; }

            /// <summary>
            /// Always a multi-kind context here, even for one or zero contexts; the SDK returns the
            /// one context itself when only one was added.
            /// </summary>
            public Context Build() => new Context(string.Join(":", _contexts.Select(c => c.Key)), ContextKind.Of("multi"), false, null,
                new Dictionary<string, object>(), _contexts.ToArray());
        }
    }
}
