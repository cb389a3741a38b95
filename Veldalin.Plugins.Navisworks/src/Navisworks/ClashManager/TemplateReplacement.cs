using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Veldalin.Plugins.Navisworks.ClashManager.Area;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    /// <summary>
    /// Fills a clash naming template (<see cref="SettingsModel.DistillGroupNaming"/>) with the tags that
    /// <see cref="InsertTemplateCommands"/> inserts: {#}, {TestName}, {SelectionA}, {SelectionB}, {Level}, {Area}, {Year},
    /// {Month}, {Day}, {Assignment}, {ExistingClashName}, {Gridline1}, {Gridline2}, {Item1Name}, {Item2Name}.
    /// </summary>
    internal static class TemplateReplacement
    {
        /// <summary>
        /// The name for a clash or group. {#} takes the number after <paramref name="number"/> and advances it; a template
        /// without {#} leaves it as it is. Tags that have no value here become empty.
        /// </summary>
        public static string ReplaceTemplateTags(SettingsModel settings, ref int number, IClashResult clash, GridSystem grid,
            List<ExpandedSelection> selectionA, List<ExpandedSelection> selectionB, string testName,
            List<ClashResultWorkingCopy> clashes, bool mergeComposites)
        {
            var template = settings.DistillGroupNaming ?? string.Empty;
            var results = clashes.Select(x => x.ClashResult).ToList();
            var first = results.FirstOrDefault();
            var center = ClashManagerUtils.GetBoundingBoxAroundClashes(clashes).Center;
            var intersection = grid?.ClosestIntersection(center);
            var now = DateTime.Now;

            if (template.Contains("{#}"))
            {
                number++;
            }

            var current = number;

            var tags = new Dictionary<string, Func<string>>
            {
                ["{#}"] = () => current.ToString(),
                ["{TestName}"] = () => testName,
                ["{SelectionA}"] = () => SelectionName(selectionA, results.Select(x => x.Item1)),
                ["{SelectionB}"] = () => SelectionName(selectionB, results.Select(x => x.Item2)),
                ["{Level}"] = () => LevelName(grid, center),
                ["{Area}"] = () => AreaName(settings, center),
                ["{Year}"] = () => now.ToString("yyyy"),
                ["{Month}"] = () => now.ToString("MM"),
                ["{Day}"] = () => now.ToString("dd"),
                ["{Assignment}"] = () => clash?.AssignedTo?.DisplayName,
                ["{ExistingClashName}"] = () => clash?.DisplayName,
                ["{Gridline1}"] = () => intersection?.Line1?.DisplayName,
                ["{Gridline2}"] = () => intersection?.Line2?.DisplayName,
                ["{Item1Name}"] = () => ItemName(first?.Item1, mergeComposites),
                ["{Item2Name}"] = () => ItemName(first?.Item2, mergeComposites),
            };

            foreach (var tag in tags.Where(x => template.Contains(x.Key)))
            {
                template = template.Replace(tag.Key, tag.Value() ?? string.Empty);
            }

            return template;
        }

        /// <summary>The names of the expanded selections holding the items, joined.</summary>
        private static string SelectionName(List<ExpandedSelection> selections, IEnumerable<ModelItem> items)
        {
            var names = items.Where(x => x != null)
                .Select(item => selections?.FirstOrDefault(s => s.ModelItems.Contains(item))?.Name)
                .Where(x => !string.IsNullOrEmpty(x))
                .Distinct();
            return string.Join(", ", names);
        }

        /// <summary>The highest grid level at or below the point.</summary>
        private static string LevelName(GridSystem grid, Point3D point)
        {
            return grid?.Levels.Where(x => x.Elevation + grid.Origin.Z <= point.Z).OrderByDescending(x => x.Elevation).FirstOrDefault()?.DisplayName;
        }

        /// <summary>The smallest area holding the point, or all of them joined by the settings' delimiter.</summary>
        private static string AreaName(SettingsModel settings, Point3D point)
        {
            if (AreasInfo.Instance.AreaRectList == null)
            {
                AreasInfo.Instance.FetchData();
            }

            var areas = AreasInfo.Instance.GetAllIntersectionAreas(point);
            if (areas.Count == 0)
            {
                return null;
            }

            return settings.AreaNameConcatenation == "Smallest Containing Area"
                ? areas.First().Name
                : string.Join(settings.AreaNameConcatenationDelimiter ?? string.Empty, areas.Select(x => x.Name));
        }

        /// <summary>With composites merged, a part of a composite object is named after the composite.</summary>
        private static string ItemName(ModelItem item, bool mergeComposites)
        {
            if (mergeComposites && item?.Parent != null && item.Parent.ClassDisplayName.IndexOf("Composite", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return item.Parent.DisplayName;
            }

            return item?.DisplayName;
        }
    }
}
