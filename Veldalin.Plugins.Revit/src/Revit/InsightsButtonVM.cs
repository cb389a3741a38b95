using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Represents the button command for the Insights pane in the Veldalin Revit plugin.
/// </summary>
[Transaction(TransactionMode.ReadOnly)]
public class InsightsButtonVM : ToggleMenuItemCommand, IRecipient<PanelVisibilityChangedMessage>
{
    #region Constructors (1)

    /// <summary>
    /// Initializes a new instance of the <see cref="InsightsButtonVM"/> class.
    /// </summary>
    /// <remarks>
    /// This class represents the button command for the Insights pane in the Veldalin Revit plugin.
    /// </remarks>
    public InsightsButtonVM() => UpdateIsChecked(InsightsPane.PaneId);

    #endregion

    #region Methods (2)

    /// <inheritdoc />
    public override void ItemClick(UIApplication app) => ToggleDockPane(app, InsightsPane.PaneId);

    /// <inheritdoc />
    public void Receive(PanelVisibilityChangedMessage message)
    {
        // Only Insights messages update this button. The state is queried from Revit, not taken
        // from the message, so it reflects whether the pane is actually shown.
        if (message.PanelType == PanelType.Insights)
        {
            UpdateIsChecked(InsightsPane.PaneId);
        }
    }

    #endregion
}
