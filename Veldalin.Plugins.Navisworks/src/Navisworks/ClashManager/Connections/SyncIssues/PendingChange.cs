/*
 * Holds one described change waiting to be synced: its kind, a display text and a reason. The two
 * text properties raise PropertyChanged when they get a new value, so a bound view can refresh;
 * ChangeType raises nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.SyncIssues
{
    public class PendingChange : INotifyPropertyChanged
    {
        private string displayText;
        private string reason;

        public TypeOfChange ChangeType { get; set; }

        public string DisplayText
        {
            get => displayText;
            set => SetProperty(ref displayText, value);
        }

        public string Reason
        {
            get => reason;
            set => SetProperty(ref reason, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Compares with object Equals, so assigning an equal value raises nothing. Returns true
        /// only when the field was replaced and the event raised, and the compiler supplies the
        /// calling property's name.
        /// </summary>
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
