using System.Windows;

namespace Veldalin.Plugins.Navisworks.ClashManager.ViewPoint
{
    /// <summary>Asks for the name of a viewpoint to save; ViewPointTitle holds it after OK.</summary>
    public partial class ViewPointDialog : Window
    {
        public ViewPointDialog(string defaultTitle)
        {
            InitializeComponent();
            TitleBox.Text = defaultTitle;
        }

        public string ViewPointTitle => TitleBox.Text;

        private void OkClick(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
