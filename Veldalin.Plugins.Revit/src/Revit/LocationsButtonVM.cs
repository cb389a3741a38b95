using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Represents the button command for the Locations pane.
/// </summary>
[Transaction(TransactionMode.ReadOnly)]
public class LocationsButtonVM : ToggleMenuItemCommand, IRecipient<PanelVisibilityChangedMessage>
{
    #region Constructors (1)

    /// <summary>
    /// Initializes a new instance of the <see cref="LocationsButtonVM"/> class.
    /// </summary>
    /// <remarks>
    /// This class represents the button command for the Locations pane.
    /// </remarks>
    public LocationsButtonVM() => UpdateIsChecked(LocationsPane.PaneId);

    #endregion

    #region Methods (2)

    /// <inheritdoc />
    public override void ItemClick(UIApplication app) => ToggleDockPane(app, LocationsPane.PaneId);

    /// <inheritdoc />
    public void Receive(PanelVisibilityChangedMessage message)
    {
        // Only Locations messages apply here. The checked state is taken from Revit's view of the
        // pane, not from the message, so it matches the pane's real visibility.
        if (message.PanelType == PanelType.Locations)
        {
            UpdateIsChecked(LocationsPane.PaneId);
        }
    }

    #endregion
}
