/*
 * Holds the code-behind for an area edit list and a view model that fills areaList from
 * AreasInfo.Instance.GetAreaRectLists(). Each entry is wrapped in an AreaViewModel whose callback
 * rebuilds the entire list, so bindings see a new list after any item asks for a refresh.
 */
using Syncfusion.UI.Xaml.Grid;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Veldalin.Plugins.Navisworks.ClashManager.Area
{
    /// <summary>
    /// Logic for AreaEditList
    /// </summary>
    public partial class AreaEditList
    {
        public AreaEditList()
        {
            // Loads the XAML-defined controls, so it must run before any of them is used.
            InitializeComponent();

        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }

    public class AreaListViewModel : INotifyPropertyChanged
    {
        public List<string> Levels { get; set; }


        private List<AreaViewModel> _areaList;

        public List<AreaViewModel> areaList
        {
            get { return _areaList; }
            set
            {
                // Compares references only, so assigning a new list always notifies while
                // reassigning the same instance does not.
                if (_areaList != value)
                {
                    _areaList = value;
                    OnPropertyChanged("areaList");
                }
            }
        }


        private List<AreaViewModel> _areaViewNodelList;

        public List<AreaViewModel> areaViewModelList
        {
            get { return _areaViewNodelList; }
            set
            {
                if (_areaViewNodelList != value)
                {
                    _areaViewNodelList = value;
                    OnPropertyChanged("areaViewModelList");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public AreaListViewModel()
        {
            // Fills areaList during construction; areaViewModelList stays null because nothing
            // here assigns it.
            RefreshList();
        }

        private void RefreshList()
        {

            // Each callback calls RefreshList again, which replaces areaList and raises one change
            // notification.
            areaList = AreasInfo.Instance.GetAreaRectLists().Select(x => new AreaViewModel(x, false, () =>
            {
                RefreshList();
            })).ToList();
        }
    }
}
