/*
 * Shapes a configurable field set read from snake_case JSON. Its fields dictionary maps each key
 * to a Field that says whether that field is visible and whether it is required.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin
{
    class ConfigurableFieldSetResponse
    {
        public long? id;
        public string category;
        public string class_name;
        public Dictionary<string, Field> fields;
        public string name;
        public string type;


    }
    class Field
    {
        public string name;
        public bool visible;
        public bool required;

    }
}
