/*
 * Pairs an element object with its tag and optional data, describing a child not yet added to a
 * model.
 */
using SOLNONEX.Innovator.API.icw2elem;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;


internal class PossibleElement
{
    public PossibleElement(ELElement oh, string tag, string data = null)
    {
        Oh = oh;
        Tag = tag;
        Data = data;
    }

    public ELElement Oh;
    public string Tag;
    public string Data;
}
