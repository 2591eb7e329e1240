// Stand-in for the Actipro ribbon sizes that the BPMN export's menu sets.

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    public enum VariantSize
    {
        Collapsed = 0,
        Small = 1,
        Medium = 2,
        Large = 3,
    }
}
