/*
 * Keeps a static table of exporter profiles, built on first use, that maps the name of the tool
 * that wrote a BPMN file to three import flags: IgnorePlane, DiagramIsComplete and AutoAlign.
 * GetExporter looks a profile up by that name, and when no name matches it falls back to a fixed
 * profile.
 */
using System.Collections.Generic;
using System.Linq;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    class Exporter
    {

        private static List<Exporter> _listExporter;

        /// <summary>
        /// Name is private and is set only in the initializers below, so the five built-in profiles
        /// are the only ones that can ever match.
        /// </summary>
        private string Name { get; set; }

        public bool IgnorePlane { get; set; }

        public bool DiagramIsComplete { get; set; }

        public bool AutoAlign { get; set; }

        internal static Exporter GetExporter(string name)
        {
            // The table is filled only on the first call, and later calls reuse the same
            // instances.
            if (_listExporter == null)
            {
                _listExporter = new List<Exporter>();

                Exporter def = new Exporter
                {
                    Name = "Innovator",
                    IgnorePlane = false,
                    DiagramIsComplete = true,
                    AutoAlign = false
                };
                _listExporter.Add(def);

                Exporter eaExporter = new Exporter
                {
                    Name = "Enterprise Architect",
                    IgnorePlane = true,
                    DiagramIsComplete = false,
                    AutoAlign = true
                };
                _listExporter.Add(eaExporter);

                Exporter signavioExporter = new Exporter
                {
                    Name = "Signavio Process Editor, http://www.signavio.com",
                    IgnorePlane = false,
                    DiagramIsComplete = false,
                    AutoAlign = true
                };
                _listExporter.Add(signavioExporter);

                Exporter promExporter = new Exporter
                {
                    Name = "SOLNONEX Innovator",
                    IgnorePlane = false,
                    DiagramIsComplete = true,
                    AutoAlign = false
                };

                _listExporter.Add(promExporter);

                Exporter bizagiExporter = new Exporter
                {
                    Name = NlsBPMNImport.ExporterBizagi,
                    IgnorePlane = false,
                    DiagramIsComplete = false,
                    AutoAlign = true
                };
                // The order of the Add calls matters, because the fallback in the return statement
                // uses whichever profile was added last.
                _listExporter.Add(bizagiExporter);
            }

            // Names are compared with exact, case-sensitive equality. Null, empty or unknown names
            // return the Bizagi profile, since it is the last entry, so this method never returns
            // null.
            return _listExporter?.FirstOrDefault(x => x.Name.Equals(name)) ?? _listExporter?.Last();
        }
    }
}
