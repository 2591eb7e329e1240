/*
 * Links an event node to an event definition whose id is the element's text. CreateChild creates
 * nothing and only keeps the container as the target event node, while SetText stores the id. Both
 * property passes resolve the id through the factory's LookupRef and append the definition to the
 * node's list unless it is already there, so the second pass to arrive finds it present and does
 * nothing. The earlier pass stays silent on an unresolved id and ignores SrvErrorException, while
 * the later pass logs an error for an unresolved id.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEEventDefinitionRef : BPMNModelElement
    {
        private string _reference;
        private BPEventNode _bpEventNode;

        public BPMEEventDefinitionRef(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(
            BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // The node is kept only if the container is a BPEventNode; otherwise it stays null and
            // both property passes stop after the base call.
            _bpEventNode = ohContainer as BPEventNode;

            return null;
        }

        internal override void PreSetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.PreSetElemProperties(bpmeFactory);
            if (string.IsNullOrEmpty(_reference))
                return;

            var eventDefinition = bpmeFactory.LookupRef(_reference) as BPEventDefinition;
            if (eventDefinition == null)
                return;
            if (_bpEventNode == null)
                return;
            var list = _bpEventNode.GetEventDefinition<BPEventDefinition>();
            // The list is read, extended and written back as a whole, and this check stops the
            // second pass from adding the same definition twice.
            if (list.Contains(eventDefinition))
                return;
            list.Add(eventDefinition);
            {
                try
                {
                    // A server error is ignored here, which leaves the definition unset so that
                    // SetElemProperties can write it again.
                    _bpEventNode.SetEventDefinition(list);
                } catch (SrvErrorException) {}
            }
        }

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
            if (string.IsNullOrEmpty(_reference))
                return;

            if (bpmeFactory.LookupRef(_reference) is BPEventDefinition eventDefinition)
            {
                if (_bpEventNode != null)
                {
                    var list = _bpEventNode.GetEventDefinition<BPEventDefinition>();
                    if (!list.Contains(eventDefinition))
                    {
                        list.Add(eventDefinition);
                        _bpEventNode.SetEventDefinition(list);
                    }
                }
            }
            else
            {
                // Reached when the lookup yields null or an object that is not a
                // BPEventDefinition; _bpEventNode may itself be null at this point.
                bpmeFactory.LogError(_bpEventNode, string.Format(NlsBPMNImport.BPMNReferenceNotFound, _reference));
            }
        }

        internal override void SetText(string txt)
        {
            // The element's text is the id of the referenced event definition.
            _reference = txt;
        }
    }
}
