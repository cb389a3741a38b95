/*
 * Abstract base for one sync candidate. It pairs a stored link row with the live Navisworks clash
 * result, and each subclass decides how the difference is described (PendingChange), applied
 * (ExecuteSync) and ignored (ExecuteIgnore). IsSelected notifies bound views, and the view model
 * reads it to decide which items its commands act on.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.SyncIssues
{
    public abstract class SyncBase : INotifyPropertyChanged
    {
        private bool isSelected;

        /// <summary>
        /// The view model awaits this for each selected item in turn, inside one open document
        /// transaction.
        /// </summary>
        internal abstract Task ExecuteSync(VeldalinUtils veldalinUtils, DocumentClash clashDoc, LinkedClashDb linkedClashDb);

        internal abstract void ExecuteIgnore(LinkedClashDb linkedClashDb);

        public abstract PendingChange PendingChange { get; }

        public string Name { get; set; }

        /// <summary>
        /// Key is the link row id that DeleteSelected passes to DeleteRow. Value holds the stored
        /// ids, names, statuses and assignments that are compared against live data.
        /// </summary>
        public KeyValuePair<int, Veldalin.LinkedClash> clash { get; set; }

        public SavedItemReference NavisClashReference { get; set; }
        public IClashResult NavisClash { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);   
        }

        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (!Equals(field, newValue))
            {
                field = newValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                return true;
            }

            return false;
        }
    }
}
