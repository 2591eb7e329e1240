/*
 * Pairs an ArchiMateFile with a list of elements; each new instance starts with no file and an
 * empty list.
 */
using SOLNONEX.Innovator.API.icw2elem;
using System.Collections.Generic;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.ArchiMate
{
    internal class ArchiMateStructure
    {
        public ArchiMateFile File { get; set; }
        public List<ELElement> ListArchiMate { get; set; }

        public ArchiMateStructure()
        {
            ListArchiMate = new List<ELElement>();
        }
    }
}
