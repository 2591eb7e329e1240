using System.Windows;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.View
{
    /// <summary>
    /// Asks for the name under which the configuration is saved
    /// </summary>
    public partial class AppConfDlg
    {
        public AppConfDlg()
        {
            InitializeComponent();
        }

        private void UxOk_OnClick(object sender, RoutedEventArgs e)
        {
            // A blank name sets false, which also closes a dialog that was shown with ShowDialog.
            DialogResult = !string.IsNullOrWhiteSpace(uxName.Text);
        }
    }
}
