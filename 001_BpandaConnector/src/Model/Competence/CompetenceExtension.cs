/*
 * Acts as a BPMN export extension that adds nothing to the XML and only collects processes: every
 * BPProcess passed to ExtendXml is recorded in a set on the shared, lazily created instance, where
 * other code can read it through Instance.SetProcess.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2metabase;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util.Public;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Competence
{

    public class CompetenceExtension : BaseBpmn
    {
        /// <summary>
        /// LAZY_INSTANCE
        /// </summary>
        private static readonly Lazy<CompetenceExtension> LAZY =
            new Lazy<CompetenceExtension>(() => new CompetenceExtension());

        /// <summary>
        /// Instance
        /// </summary>
        public static CompetenceExtension Instance => LAZY.Value;
        
        /// <summary>
        /// Reserve BPProcess
        /// </summary>
        public HashSet<BPProcess> SetProcess { get; } = new HashSet<BPProcess>();

        /// <summary>
        /// ExtendXml
        /// </summary>
        /// <param name="document"></param>
        /// <param name="xmlElement"></param>
        /// <param name="ohElem"></param>
        public override void ExtendXml(XmlDocument document, XmlElement xmlElement, ELElement ohElem)
        {
            // Any element that is not a process leaves the set unchanged, and the XML arguments
            // are never touched.
            if (!(ohElem is BPProcess process))
            {
                return;
            }

            // Adds to the singleton's set rather than this object's, so processes from any
            // instance land in one place; the HashSet keeps a process once even if it is visited
            // repeatedly.
            Instance.SetProcess.Add(process);
        }

        /// <summary>
        /// GetNamespace
        /// </summary>
        /// <returns></returns>
        public override Namespace GetNamespace()
        {
            // Null means this extension declares no XML namespace of its own.
            return null;
        }

        /// <summary>
        /// GetDefinition
        /// </summary>
        /// <returns></returns>
        public override string GetDefinition()
        {
            return "CompetenceExtensions";
        }
    }
}
