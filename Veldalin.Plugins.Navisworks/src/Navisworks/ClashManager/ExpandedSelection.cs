/*
 * Holds a named set of model items. A new instance starts with an empty name and an empty
 * collection rather than nulls.
 */
using Autodesk.Navisworks.Api;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    public class ExpandedSelection
    {
        /// <summary>
        ///     Constructor for ExpandedSelection.
        /// </summary>
        public ExpandedSelection()
        {
            this.Name = "";
            this.ModelItems = new ModelItemCollection();
        }

        public string Name { get; set; }
        public ModelItemCollection ModelItems { get; set; }
    }
}
