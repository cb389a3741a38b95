using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Represents the button command for the Grids pane.
/// </summary>
[Transaction(TransactionMode.ReadOnly)]
public class GridsButtonVM : ToggleMenuItemCommand, IRecipient<PanelVisibilityChangedMessage>
{
    #region Constructors (1)

    /// <summary>
    /// Initializes a new instance of the <see cref="GridsButtonVM"/> class.
    /// </summary>
    /// <remarks>
    /// This class represents the button command for the Grids pane.
    /// </remarks>
    public GridsButtonVM() => UpdateIsChecked(GridsPane.PaneId);

    #endregion

    #region Methods (2)

    /// <inheritdoc />
    public override void ItemClick(UIApplication app) => ToggleDockPane(app, GridsPane.PaneId);

    /// <inheritdoc />
    public void Receive(PanelVisibilityChangedMessage message)
    {
        // Messages for other panels are ignored. The check state is read back from Revit rather
        // than taken from the message, so it follows the pane's real visibility.
        if (message.PanelType == PanelType.Grids)
        {
            UpdateIsChecked(GridsPane.PaneId);
        }
    }

    #endregion
}
