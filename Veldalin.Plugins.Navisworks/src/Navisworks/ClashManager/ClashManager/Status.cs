/*
 * Pairs an issue status value with its display text. There is no parameterless constructor, so
 * both must always be given, display name first.
 */
namespace Veldalin.Plugins.Navisworks.ClashManager.ClashManager
{
    public class Status
    {
        public Status(string displayName, string value)
        {
            Value = value;
            DisplayName = displayName;
        }
        public string Value { get; set; }

        public string DisplayName { get; set; }
    }
}
