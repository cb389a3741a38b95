/*
 * Pairs an issue type's API value with the text shown for it. The constructor takes the display
 * name first, and IssueTypes.IssueTypesList builds one of these per snake_case constant.
 */
namespace Veldalin.Plugins.Navisworks.ClashManager.ClashManager
{
    public class IssueType
    {
        public IssueType()
        { }

        public IssueType(string displayName, string value)
        {
            Value = value;
            DisplayName = displayName;
        }

        public string Value { get; set; }
        public string DisplayName { get; set; }

    }
}
