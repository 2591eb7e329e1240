// Stand-in for the Actipro WPF wizard control (AeroWizard with its pages and command buttons) that the BPMN import wizard uses.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/wizard", "ActiproSoftware.Windows.Controls.Wizard")]

namespace ActiproSoftware.Windows.Controls.Wizard
{
    public enum WizardPageType
    {
        Interior,
        Exterior
    }

    public partial class WizardPage : ContentControl
    {
        public static readonly DependencyProperty NextPageProperty =
            DependencyProperty.Register(nameof(NextPage), typeof(WizardPage), typeof(WizardPage));

        public static readonly DependencyProperty BackPageProperty =
            DependencyProperty.Register(nameof(BackPage), typeof(WizardPage), typeof(WizardPage));

        public string Caption { get; set; }
        public WizardPageType PageType { get; set; }
        public bool NextButtonEnabled { get; set; } = true;

        public WizardPage NextPage
        {
            get => (WizardPage)GetValue(NextPageProperty);
            set => SetValue(NextPageProperty, value);
        }

        public WizardPage BackPage
        {
            get => (WizardPage)GetValue(BackPageProperty);
            set => SetValue(BackPageProperty, value);
        }
    }

    public partial class WizardSelectedPageChangeEventArgs : RoutedEventArgs
    {
        public WizardSelectedPageChangeEventArgs(WizardPage oldSelectedPage, WizardPage newSelectedPage)
        {
            OldSelectedPage = oldSelectedPage;
            NewSelectedPage = newSelectedPage;
        }

        public WizardPage OldSelectedPage { get; }
        public WizardPage NewSelectedPage { get; }
        public bool Cancel { get; set; }
    }

    /// <summary>A wizard: its pages in order, the page shown, and the events of changing the page and finishing.</summary>
    public partial class AeroWizard : ItemsControl
    {
        private WizardPage _selectedPage;

        public event EventHandler<WizardSelectedPageChangeEventArgs> SelectedPageChanging;
        public event RoutedEventHandler Finish;

        /// <summary>The next-page command goes to the page named by its parameter, else to the next page, and finishes after the last.</summary>
        public AeroWizard()
        {
            CommandBindings.Add(new CommandBinding(WizardCommands.NextPage, (sender, e) =>
            {
                var pages = Items.OfType<WizardPage>().ToList();
                var next = e.Parameter is string name
                    ? pages.FirstOrDefault(x => x.Name == name)
                    : SelectedPage?.NextPage ?? pages.ElementAtOrDefault(pages.IndexOf(SelectedPage) + 1);
                if (next == null)
                {
                    Finish?.Invoke(this, new RoutedEventArgs());
                }
                else
                {
                    SelectedPage = next;
                }
            }));
        }

        public WizardPage SelectedPage
        {
            get => _selectedPage ?? Items.OfType<WizardPage>().FirstOrDefault();
            set
            {
                var args = new WizardSelectedPageChangeEventArgs(SelectedPage, value);
                SelectedPageChanging?.Invoke(this, args);
                if (!args.Cancel)
                {
                    _selectedPage = value;
                }
            }
        }
    }

    public partial class CommandButton : Button
    {
    }

    public static partial class WizardCommands
    {
        public static RoutedCommand NextPage { get; } = new RoutedCommand(nameof(NextPage), typeof(WizardCommands));
    }
}
