/*
 * Holds one Navisworks saved item with its current and proposed clash names, raising
 * PropertyChanged whenever either name is set so bound views can refresh.
 */
using Autodesk.Navisworks.Api;
using System.ComponentModel;

namespace Veldalin.Plugins.Navisworks.ClashManager.Rename
{
    public class ClashInfo: INotifyPropertyChanged
    {
        private string originalClassName;
        private string newClashName;

        /// <summary>
        /// Both names start as empty strings rather than null.
        /// </summary>
        public ClashInfo()
        {
            this.originalClassName = "";
            this.newClashName = "";
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)

        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Unlike the two names, setting Clash raises no PropertyChanged event.
        /// </summary>
        public SavedItem Clash { get; set; }
        public string OriginalClashName
        {
            get { return originalClassName; }
            set
            {
                this.originalClassName = value;
                // The string passed must match the property name exactly for bound views to pick
                // up the change; it fires even if the value is unchanged.
                OnPropertyChanged("OriginalClashName");
            }
        }
        public string NewClashName
        {
            get { return newClashName; }
            set
            {
                this.newClashName = value;
                OnPropertyChanged("NewClashName");
            }
        }
    }
}
