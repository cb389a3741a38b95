/*
 * View-model row for one selectable area. It carries an AreaRect and an Id, and raises
 * PropertyChanged whenever IsSelected is set so a bound check box and the list stay in step.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Veldalin.Plugins.Navisworks.ClashManager.Area;

namespace Veldalin.Plugins.Navisworks.ClashManager.Settings;

public class AreasToIncludeViewModel: INotifyPropertyChanged
{
    private bool _isSelected;
    public event PropertyChangedEventHandler PropertyChanged;
    public AreaRect Area { get; set; }

    public int Id { get; set; }
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            // Notifies on every set, even when the value does not change.
            _isSelected = value;
            OnPropertyChanged();
        }
    }
    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
