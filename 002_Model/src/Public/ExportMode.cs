/*
 * A named set of export options plus a static catalogue of five predefined modes, built on the
 * first lookup. GetExportMode always returns a copy, so callers can change the options without
 * altering the catalogue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Public
{
    public class ExportMode
    {
        #region Properties

        public string Name { get; set; }

        public bool HasInnovatorExtension { get; set; }

        public string Encoding { get; set; }

        public bool HasDiagram { get; set; }

        public bool AlsoCalledProcesses { get; set; }

        public bool ExtendSelection { get; set; }

        public bool OneFilePerDiagram { get; set; }
        public bool OnlyProcess { get; set; }
        public bool UseInnovatorId { get; set; }
        #endregion

        #region Constructor

        public ExportMode() { }

        /// <summary>
        /// Copies all nine properties; passing null throws NullReferenceException on the first
        /// property read.
        /// </summary>
        public ExportMode(ExportMode original)
        {
            Name = original.Name;
            HasInnovatorExtension = original.HasInnovatorExtension;
            Encoding = original.Encoding;
            HasDiagram = original.HasDiagram;
            AlsoCalledProcesses = original.AlsoCalledProcesses;
            ExtendSelection = original.ExtendSelection;
            OneFilePerDiagram = original.OneFilePerDiagram;
            OnlyProcess = original.OnlyProcess;
            UseInnovatorId = original.UseInnovatorId;
        }

        #endregion

        #region ExportModes

        /// <summary>
        /// Null until the first GetExportMode call fills it; it is reused by every later call.
        /// </summary>
        private static List<ExportMode> _listExportMode;

        public static ExportMode GetExportMode(string name)
        {
            // After the first call, the method only looks up a name in the existing catalogue.
            if (_listExportMode != null)
            {
                // Names are matched with case-sensitive Equals, so "bpmn" does not find "BPMN"; an
                // unknown name passes null to the copy constructor.
                return new ExportMode(_listExportMode?.FirstOrDefault(x => x.Name.Equals(name)));
            }

            _listExportMode = new List<ExportMode>();

            // Compared with this mode, E2E has no extensions or diagram, and UTF8 differs only in
            // encoding. bpanda and camunda write one file per diagram and skip called processes
            // and selection extension, and only bpanda also limits output to processes and uses
            // Innovator ids.
            var bpmnMode = new ExportMode
            {
                Name = "BPMN",
                HasInnovatorExtension = true,
                HasDiagram = true,
                Encoding = "windows-1252",
                AlsoCalledProcesses = true,
                ExtendSelection = true,
                OneFilePerDiagram = false,
                OnlyProcess = false,
                UseInnovatorId = false
            };
            _listExportMode.Add(bpmnMode);

            var e2EMode = new ExportMode
            {
                Name = "E2E",
                HasInnovatorExtension = false,
                HasDiagram = false,
                Encoding = "iso-8859-1",
                AlsoCalledProcesses = true,
                ExtendSelection = true,
                OneFilePerDiagram = false,
                OnlyProcess = false,
                UseInnovatorId = false
            };
            _listExportMode.Add(e2EMode);

            var bpandaMode = new ExportMode
            {
                Name = "bpanda",
                HasInnovatorExtension = true,
                HasDiagram = true,
                Encoding = "utf-8",
                AlsoCalledProcesses = false,
                ExtendSelection = false,
                OneFilePerDiagram = true,
                OnlyProcess = true,
                UseInnovatorId = true
            };
            _listExportMode.Add(bpandaMode);

            var camundaMode = new ExportMode
            {
                Name = "camunda",
                HasInnovatorExtension = true,
                HasDiagram = true,
                Encoding = "utf-8",
                AlsoCalledProcesses = false,
                ExtendSelection = false,
                OneFilePerDiagram = true,
                OnlyProcess = false,
                UseInnovatorId = false
            };
            _listExportMode.Add(camundaMode);

            var utf8mode = new ExportMode
            {
                Name = "UTF8",
                HasInnovatorExtension = true,
                HasDiagram = true,
                Encoding = "utf-8",
                AlsoCalledProcesses = true,
                ExtendSelection = true,
                OneFilePerDiagram = false,
                OnlyProcess = false,
                UseInnovatorId = false
            };
            _listExportMode.Add(utf8mode);

            // The same copying lookup as the early return, run once right after the catalogue has
            // been built.
            return new ExportMode(_listExportMode?.FirstOrDefault(x => x.Name.Equals(name)));
        }
        #endregion
    }
}
