// Stand-in for the host's ribbon controls and file selection dialog that the BPMN export uses: plain controls that keep
// what they were given; the file dialog answers with the folder and file name its caller set.
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using SOLNONEX.Innovator.Windows.Public.Controls;

namespace SOLNONEX.Innovator.Windows.Public.Controls
{
    public partial class RibbonGroup : ItemsControl
    {
    }
}

namespace SOLNONEX.Innovator.Windows.Controls.Ribbon
{
    public partial class RibbonButton
    {
        public object Command { get; set; }
        public string Label { get; set; }
        public object ImageSourceLarge { get; set; }
        public string ScreenTipDescription { get; set; }
    }

    public partial class RibbonSplitButton : RibbonButton
    {
        public bool AutoDisableWhenPopupContentIsDisabled { get; set; }
        public object PopupContent { get; set; }
    }

    public partial class ExtMenu : ItemsControl
    {
        public object ItemVariantSize { get; set; }
    }
}

namespace SOLNONEX.Innovator.Windows.StandardDialog
{
    [System.Flags]
    public enum FileSelectionOptions
    {
        None = 0,
        CheckOverwrite = 1,
        ValidateNames = 2,
    }

    public partial class FileSelectionDialog
    {
        public string Filter { get; set; }
        public FileSelectionOptions Options { get; set; }
        public string Title { get; set; }
        public string FilePath { get; set; }
        public string Directory { get; set; }
        public string Result { get; private set; }

        public bool Show()
        {
            Result = string.IsNullOrEmpty(FilePath) ? null : Path.Combine(Directory ?? string.Empty, FilePath);
            return Result != null;
        }
    }
}
