/*
 * Pairs a priority's API value with its display text, display name first in the constructor.
 * Priorities.PriorityList builds one per constant, from Low to Critical.
 */
namespace Veldalin.Plugins.Navisworks.ClashManager.ClashManager
{
    public class Priority
    {
        public Priority()
        {

        }

        public Priority(string displayName, string value)
        {
            Value = value;
            DisplayName = displayName;
        }

        public string Value { get; set; }

        public string DisplayName { get; set; }
    }
}
