/*
 * Serves as a BPMN export extension that writes nothing into the XML and instead collects task
 * nodes and processes into two sets on a shared, lazily created instance. Code reading
 * Instance.SetTask or Instance.SetProcess sees the elements passed to ExtendXml so far.
 * GetDefinition names the extension "RiskExtensions", and GetNamespace provides none.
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

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk
{
    /// <summary>
    /// RiskExtension
    /// </summary>
    public class RiskExtension : BaseBpmn
    {
        /// <summary>
        /// LAZY_INSTANCE
        /// </summary>
        private static readonly Lazy<RiskExtension> LAZY =
            new Lazy<RiskExtension>(() => new RiskExtension());

        /// <summary>
        /// Instance
        /// </summary>
        public static RiskExtension Instance => LAZY.Value;


        /// <summary>
        /// Reserve BPTaskNode
        /// </summary>
        public HashSet<BPTaskNode> SetTask { get; } = new HashSet<BPTaskNode>();
        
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
            // Both checks run independently, so an element matching both types is recorded in both
            // sets; any other element is ignored.
            if (ohElem is BPTaskNode task)
            {
                // Adds to the singleton rather than this object, so every instance feeds the same
                // sets; a task visited repeatedly is kept once.
                Instance.SetTask.Add(task);
            }
            if (ohElem is BPProcess process)
            {
                Instance.SetProcess.Add(process);
            }
        }

        /// <summary>
        /// GetNamespace
        /// </summary>
        /// <returns></returns>
        public override Namespace GetNamespace()
        {
            // Null means no XML namespace is declared for this extension.
            return null;
        }

        /// <summary>
        /// GetDefinition
        /// </summary>
        /// <returns></returns>
        public override string GetDefinition()
        {
            return "RiskExtensions";
        }

    }
}
