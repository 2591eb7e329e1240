/*
 * Code-behind for a modal survey dialog. A shared button handler sets DialogResult from whether
 * the clicked button is the default one.
 */
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.ViewModel;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.View
{
    /// <summary>
    /// Interaction logic for BpandaSurveyDialog.xaml
    /// </summary>
    public partial class BpandaSurveyDialog : ModalDialog
    {
        public BpandaSurveyDialog()
        {
            this.InitializeComponent();
        }

        public void ButtonClickCb(object sender, EventArgs e)
        {
            // The default button gives true and any other button gives false. The sender must be a
            // Button, or the cast throws.
            this.DialogResult = ((Button)sender).IsDefault;
        }

    }
}
