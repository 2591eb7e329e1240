// Stand-in for the host's selection set and ribbon command.
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2meta;

namespace SOLNONEX.Innovator.Util.Public
{
    public partial class ElementSet : List<ADClientAble>
    {
    }

    public partial class ExtCommand
    {
        public ExtCommand(string identifier, string text)
        {
            Identifier = identifier;
            Text = text;
        }

        public string Identifier { get; }
        public string Text { get; }
        public object LargeImageSource { get; set; }
        public object SmallImageSource { get; set; }
        public string ToolTipText { get; set; }
        public object Tag { get; set; }
    }
}
