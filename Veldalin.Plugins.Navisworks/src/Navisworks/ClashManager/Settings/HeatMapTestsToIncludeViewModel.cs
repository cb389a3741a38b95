/*
 * View-model row that pairs a Navisworks ClashTest with a selection flag. Only IsSelected raises
 * notifications, so replacing Test after binding does not refresh the view.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Navisworks.Api.Clash;

namespace Veldalin.Plugins.Navisworks.ClashManager.Settings;

public class HeatMapTestsToIncludeViewModel: INotifyPropertyChanged
{
    public ClashTest Test { get; set; }
    private bool isSelected;
    public event PropertyChangedEventHandler PropertyChanged;

    public bool IsSelected
    {
        get => isSelected;
        set
        {
            // Raises PropertyChanged on every set, even when the value is unchanged.
            isSelected = value;
            OnPropertyChanged();
        }
    }
    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
