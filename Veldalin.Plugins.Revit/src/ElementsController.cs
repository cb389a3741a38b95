/*
 * Exposes async queries that read elements of the active Revit document through RevitTask.RunAsync
 * and wrap them as BimElement, BimGrid, BimLevel or BimRoom objects. Each query returns null when
 * FindElements yields null. Otherwise ToList runs inside the lambda, so all wrapping happens
 * before the task completes. Construction subscribes to PluginHost.ApplicationChanged. The first
 * time that event fires, the handler unsubscribes and registers an ElementUpdater with change
 * triggers for a fixed set of categories.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Veldalin.Plugins.Revit;
using Revit.Async;

namespace Veldalin.Plugins
{
    internal sealed class ElementsController
    {
        /// <summary>
        /// Categories the updater watches. Levels are queried by GetLevels but are not listed here,
        /// so level changes fire no trigger.
        /// </summary>
        private readonly IEnumerable<BuiltInCategory> _watchCategories = new BuiltInCategory[]
        {
            BuiltInCategory.OST_Walls,
            BuiltInCategory.OST_Ceilings,
            BuiltInCategory.OST_Doors,
            BuiltInCategory.OST_Floors,
            BuiltInCategory.OST_Grids,
            BuiltInCategory.OST_Rooms,
            BuiltInCategory.OST_Windows
        };

        public ElementsController()
        {
            // The handler removes this subscription itself, so each controller registers its
            // updater at most once.
            PluginHost.ApplicationChanged += HandleApplicationChanged;
        }

        public async Task<IEnumerable<BimElement>?> GetCeilings() =>
            await RevitTask.RunAsync(app =>
            {
                var elements = app.ActiveUIDocument.FindElements<Ceiling>();
                return elements?.Select(e => new BimElement(e)).ToList();
            });

        public async Task<IEnumerable<BimElement>?> GetDoors() =>
            await RevitTask.RunAsync(app =>
            {
                // Doors and windows are both FamilyInstance, so the category id separates them;
                // the id's numeric value is compared with the enum cast to long.
                var elements = app.ActiveUIDocument.FindElements<FamilyInstance>(e => e.Category.Id.Value() == (long)BuiltInCategory.OST_Doors);
                return elements?.Select(e => new BimElement(e)).ToList();
            });

        public async Task<IEnumerable<BimElement>?> GetFloors() =>
            await RevitTask.RunAsync(app =>
            {
                var elements = app.ActiveUIDocument.FindElements<Floor>();
                return elements?.Select(e => new BimElement(e)).ToList();
            });

        public async Task<IEnumerable<BimGrid>?> GetGrids() =>
            await RevitTask.RunAsync(app =>
            {
                var elements = app.ActiveUIDocument.FindElements<Grid>();
                return elements?.Select(e => new BimGrid(e)).ToList();
            });

        public async Task<IEnumerable<BimLevel>?> GetLevels() =>
            await RevitTask.RunAsync(app =>
            {
                var elements = app.ActiveUIDocument.FindElements<Level>();
                return elements?.Select(e => new BimLevel(e)).ToList();
            });

        public async Task<IEnumerable<BimRoom>?> GetRooms() =>
            await RevitTask.RunAsync(app =>
            {
                // Rooms are fetched as SpatialElement filtered to the rooms category, and the Cast
                // on the next line assumes every such element is a Room.
                var elements = app.ActiveUIDocument.FindElements<SpatialElement>(e => e.Category.Id.Value() == (long)BuiltInCategory.OST_Rooms);
                return elements?.Cast<Room>().Select(e => new BimRoom(e)).ToList();
            });

        /// <summary>
        /// Each null along the chain, including a null PlaceName, falls through to an empty string,
        /// so the task's result is not null.
        /// </summary>
        public async Task<string?> GetSite() =>
            await RevitTask.RunAsync(app => app.ActiveUIDocument?.Document?.SiteLocation?.PlaceName ?? string.Empty);

        public async Task<IEnumerable<BimElement>?> GetWalls() =>
            await RevitTask.RunAsync(app =>
            {
                var elements = app.ActiveUIDocument.FindElements<Wall>();
                return elements?.Select(e => new BimElement(e)).ToList();
            });

        public async Task<IEnumerable<BimElement>?> GetWindows() =>
            await RevitTask.RunAsync(app =>
            {
                var elements = app.ActiveUIDocument.FindElements<FamilyInstance>(e => e.Category.Id.Value() == (long)BuiltInCategory.OST_Windows);
                return elements?.Select(e => new BimElement(e)).ToList();
            });

        /// <summary>
        /// The returned task is not awaited, so this method returns before the command is posted
        /// and does not observe exceptions from the lambda.
        /// </summary>
        public void OpenSiteDialog() =>
            RevitTask.RunAsync(app =>
            {
                var cmdId = Autodesk.Revit.UI.RevitCommandId.LookupCommandId("ID_GEO_MANAGE_LOCATIONS");
                app.PostCommand(cmdId);
            });

        private void HandleApplicationChanged(object? sender, Autodesk.Revit.UI.UIApplication e)
        {
            // Unsubscribing first means later ApplicationChanged raises do not register a second
            // updater or add duplicate triggers.
            PluginHost.ApplicationChanged -= HandleApplicationChanged;

            var updater = new ElementUpdater(e);
            UpdaterRegistry.RegisterUpdater(updater, true);

            foreach (var category in _watchCategories)
            {
                var filter = new ElementCategoryFilter(category);

                // Four change types are added for each category: any change, addition, deletion
                // and geometry. With seven categories, that gives 28 triggers on one updater id.
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeAny());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeElementAddition());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeElementDeletion());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeGeometry());
            }
        }
    }
}
