using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Revit.Async;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Base class for creating command-based menu items.
/// </summary>
public abstract class MenuItemCommand : MenuItemVM, IExternalCommand, IExternalCommandAvailability
{
    #region Methods (4)

    /// <summary>
    /// Performs actions when the button is clicked.
    /// </summary>
    /// <param name="app">An instance of <see cref="UIApplication"/>.</param>
    public abstract void ItemClick(UIApplication app);

    /// <inheritdoc />
    public Result Execute(ExternalCommandData commandData, ref string? message, ElementSet elements)
    {
        // The result is always Succeeded. An exception thrown by ItemClick propagates instead of
        // producing a Failed result.
        ItemClick(commandData.Application);
        return Result.Succeeded;
    }

    /// <inheritdoc />
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories) => IsEnabled;

    /// <inheritdoc />
    public override Task ItemClick() => RevitTask.RunAsync(app => ItemClick(app));

    #endregion
}
