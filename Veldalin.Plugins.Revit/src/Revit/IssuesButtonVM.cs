using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Represents the button command for the Issues pane in the Veldalin Revit plugin.
/// </summary>
[Transaction(TransactionMode.ReadOnly)]
public class IssuesButtonVM : ToggleMenuItemCommand, IRecipient<PanelVisibilityChangedMessage>
{
    #region Constructors (1)

    /// <summary>
    /// Initializes a new instance of the <see cref="IssuesButtonVM"/> class.
    /// </summary>
    /// <remarks>
    /// This class represents the button command for the Issues pane in the Veldalin Revit plugin.
    /// </remarks>
    public IssuesButtonVM() => UpdateIsChecked(IssuesPane.PaneId);

    #endregion

    #region Methods (2)

    /// <inheritdoc />
    public override void ItemClick(UIApplication app) => ToggleDockPane(app, IssuesPane.PaneId);

    /// <inheritdoc />
    public void Receive(PanelVisibilityChangedMessage message)
    {
        // Messages for other panels are skipped. IsChecked is refreshed from Revit's own pane
        // state rather than from the message, so it cannot drift from what is on screen.
        if (message.PanelType == PanelType.Issues)
        {
            UpdateIsChecked(IssuesPane.PaneId);
        }
    }

    #endregion
}
