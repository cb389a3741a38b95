using Autodesk.Revit.UI;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Provides extension methods for working with ribbons in Revit.
/// </summary>
internal static class RibbonExtensions
{
    #region Methods (9)

    /// <summary>
    /// Adds a button to the specified pulldown button.
    /// </summary>
    /// <typeparam name="T">The type of the external command associated with the button.</typeparam>
    /// <param name="pulldownButton">The pulldown button to add the button to.</param>
    /// <param name="name">The name of the button.</param>
    /// <param name="text">The text displayed on the button.</param>
    /// <param name="image">The image displayed on the button.</param>
    /// <param name="toolTip">The tooltip displayed when hovering over the button.</param>
    public static void AddButton<T>(this PulldownButton pulldownButton,
                                    string name,
                                    string text,
                                    System.Windows.Media.ImageSource image,
                                    string? toolTip = null) where T : IExternalCommand
    {
        // Revit binds the button to its command by assembly path and full type name, so T must
        // stay loadable from that file under that name.
        Type type = typeof(T);

        string assemblyLocation = type.Assembly.Location,
               fullyQualifiedName = type.FullName;

        // The same image is used for both the small and the large icon.
        PushButtonData data = new PushButtonData(name, text, assemblyLocation, fullyQualifiedName)
                              {
                                  Image = image,
                                  LargeImage = image
                              };

        // An empty or null tooltip is skipped, so the button has no tooltip rather than an empty
        // one.
        if (!string.IsNullOrEmpty(toolTip))
        {
            data.ToolTip = toolTip;
        }
        // Nothing is returned, so the added pulldown item cannot be hidden or changed later
        // through this method.
        pulldownButton.AddPushButton(data);
    }

    /// <summary>
    /// Adds a button to the specified ribbon panel.
    /// </summary>
    /// <typeparam name="T">The type of the external command associated with the button.</typeparam>
    /// <param name="panel">The ribbon panel to which the button will be added.</param>
    /// <param name="name">The name of the button.</param>
    /// <param name="text">The text to be displayed on the button.</param>
    /// <param name="image">The image to be displayed on the button.</param>
    /// <param name="toolTip">The tooltip to be displayed when hovering over the button. (optional)</param>
    /// <param name="helpUrl">The URL of the help topic associated with the button. (optional)</param>
    /// <param name="isVisible">A flag indicating whether the button should be visible. (default: true)</param>
    /// <returns>The added ribbon button.</returns>
    public static PushButton AddButton<T>(this RibbonPanel panel,
                                          string name,
                                          string text,
                                          System.Windows.Media.ImageSource image,
                                          string? toolTip = null,
                                          string? helpUrl = null,
                                          bool isVisible = true) where T : IExternalCommand
    {
        // As in the pulldown overload, the command is located by assembly path and full type name,
        // so moving or renaming T breaks the button.
        Type type = typeof(T);

        string assemblyLocation = type.Assembly.Location,
               fullyQualifiedName = type.FullName;

        PushButtonData data = new PushButtonData(name, text, assemblyLocation, fullyQualifiedName)
                              {
                                  Image = image,
                                  LargeImage = image
                              };

        // Null or empty tooltips and help URLs are left unset instead of being assigned as empty
        // values.
        if (!string.IsNullOrEmpty(toolTip))
        {
            data.ToolTip = toolTip;
        }

        if (!string.IsNullOrEmpty(helpUrl))
        {
            // Help of type Url treats helpUrl as a web address, which opens when the user requests
            // contextual help on the button.
            data.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, helpUrl));
        }

        // AddItem with push button data is expected to return a PushButton; the null-forgiving
        // cast relies on that.
        PushButton ribbonButton = (panel.AddItem(data) as PushButton)!;
        // Visibility is applied after the button is added, so a button can be created hidden and
        // later made visible by ShowButton.
        ribbonButton.Visible = isVisible;
        return ribbonButton;
    }

    /// <summary>
    /// Adds a split button to a ribbon panel.
    /// </summary>
    /// <param name="panel">The ribbon panel to add the split button to.</param>
    /// <param name="name">The name of the split button.</param>
    /// <param name="text">The text to display on the split button.</param>
    /// <param name="toolTip">The tooltip text to display when hovering over the split button.</param>
    /// <returns>The added split button.</returns>
    public static SplitButton AddSplitButton(this RibbonPanel panel, string name, string text, string? toolTip = null)
    {
        SplitButtonData data = new SplitButtonData(name, text);

        if (!string.IsNullOrEmpty(toolTip))
        {
            data.ToolTip = toolTip;
        }

        // The item is cast with "as", so the synchronization setting below is applied only when a
        // split button actually came back.
        SplitButton? splitButton = panel.AddItem(data) as SplitButton;

        if (splitButton is not null)
        {
            // With synchronization off, the button face stays on its own item instead of switching
            // to the last sub-item clicked.
            splitButton.IsSynchronizedWithCurrentItem = false;
        }
        return splitButton!;
    }

    /// <summary>
    /// Gets or creates a RibbonPanel in the specified UIApplication with the given tab name and panel name.
    /// </summary>
    /// <param name="application">The UIApplication instance.</param>
    /// <param name="tabName">The name of the tab where the panel is located.</param>
    /// <param name="panelName">The name of the panel to retrieve or create.</param>
    /// <returns>The RibbonPanel instance.</returns>
    public static RibbonPanel GetOrCreateRibbonPanel(this UIApplication application, string tabName, string panelName) => application.GetRibbonPanel(tabName, panelName) ?? application.CreateRibbonPanel(tabName, panelName);

    /// <summary>
    /// Gets the RibbonItem from the specified RibbonPanel by its button name.
    /// </summary>
    /// <param name="panel">The RibbonPanel containing the item.</param>
    /// <param name="buttonName">The name of the button.</param>
    /// <returns>The RibbonItem.</returns>
    public static RibbonItem GetRibbonItem(this RibbonPanel panel, string buttonName) => panel.GetItems()
                                                                                              .FirstOrDefault(x => x.ItemText == buttonName);

    /// <summary>
    /// Retrieves a RibbonPanel by its tab name and panel name.
    /// </summary>
    /// <param name="application">The UIApplication instance.</param>
    /// <param name="tabName">The name of the tab where the panel is located.</param>
    /// <param name="panelName">The name of the panel to retrieve.</param>
    /// <returns>The RibbonPanel instance.</returns>
    public static RibbonPanel? GetRibbonPanel(this UIApplication application, string tabName, string panelName) => application.GetRibbonPanels(tabName)
                                                                                                                              .Find(x => x.Name == panelName);

    /// <summary>
    /// Hides a button in the specified tab, panel, and button name.
    /// </summary>
    /// <param name="application">The UIApplication instance.</param>
    /// <param name="tabName">The name of the tab where the panel is located.</param>
    /// <param name="panelName">The name of the panel where the button is located.</param>
    /// <param name="buttonName">The name of the button to hide.</param>
    public static void HideButton(this UIApplication application, string tabName, string panelName, string buttonName)
    {
        // If the panel cannot be found under this tab, the method returns without changing
        // anything.
        RibbonPanel? ribbonPanel = application.GetRibbonPanel(tabName, panelName);

        if (ribbonPanel is null)
        {
            return;
        }
        // The button is matched by its displayed text, not by its internal name; the first item
        // with that text is used.
        RibbonItem? button = ribbonPanel.GetRibbonItem(buttonName);

        if (button is not null)
        {
            button.Visible = false;
        }
        // The panel's visibility is recalculated from its items, so the panel disappears when its
        // last visible item is hidden.
        ribbonPanel.UpdateVisibility();
    }

    /// <summary>
    /// Shows a button in the specified tab, panel, and button name.
    /// </summary>
    /// <param name="application">The UIApplication instance.</param>
    /// <param name="tabName">The name of the tab where the panel is located.</param>
    /// <param name="panelName">The name of the panel where the button is located.</param>
    /// <param name="buttonName">The name of the button to show.</param>
    public static void ShowButton(this UIApplication application, string tabName, string panelName, string buttonName)
    {
        // A missing panel makes this a no-op, just like HideButton.
        RibbonPanel? ribbonPanel = application.GetRibbonPanel(tabName, panelName);

        if (ribbonPanel is null)
        {
            return;
        }
        RibbonItem? button = ribbonPanel.GetRibbonItem(buttonName);

        if (button is not null)
        {
            button.Visible = true;
        }
        // Showing any single item is enough to make a hidden panel visible again.
        ribbonPanel.UpdateVisibility();
    }

    /// <summary>
    /// Updates the visibility of the ribbon panel based on the visibility of its items.
    /// </summary>
    /// <param name="panel">The ribbon panel.</param>
    public static void UpdateVisibility(this RibbonPanel panel) => panel.Visible = panel.GetItems()
                                                                                       .Any(x => x.Visible);

    #endregion
}
