/*
 * Imports a BPMN collaboration. CreateChild builds a BPCollaboration from the factory's template,
 * deletes the participants the helper gave it, and names it. SetNode gathers the raw properties of
 * nodes into DictNode, keyed by their id. SetName renames the collaboration again and depends on
 * CreateChild having stored it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;


namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMECollaboration : BPMNModelElement
    {
        /// <summary>
        /// Maps a node id to that node's property name/value pairs. The first entry for each id
        /// wins.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> DictNode { get; private set; }

        private BPCollaboration _phCollaboration;

        /// <summary>
        /// Every collaboration element reports the fixed sort level 5.
        /// </summary>
        public override int SortLevel
        {
            get
            {
                return 5;
            }
        }

        public BPMECollaboration(List<XmlProperty> lProperties) : base(lProperties)
        {
            DictNode = new Dictionary<string, Dictionary<string, string>>();
            LProperties = lProperties;
        }

        /// <summary>
        /// BPCollaboration 을 생성하고 Participant 를 모두 지운다.
        /// Participant는 연결선으로부터 생성한다.
        /// </summary>
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory
            , ELContainerAble ohContainer)
        {
            var ctCollab = bpmeFactory.GetTemplate(typeof(BPCollaboration), 0, Profilename, Stereotypename);
            try
            {
                _phCollaboration = BPCollaborationHelper.Create(ohContainer.Context, ctCollab, ohContainer);
            }
            catch (Exception ex)
            {
                // A creation failure is wrapped, with the helper's message, in a
                // BPMNImportException and thrown out of CreateChild instead of being logged.
                throw new BPMNImportException(
                    string.Format(NlsBPMNImport.BPMNCreateChildFailed, ex.Message), true, ex);
            }

            var lParticipant = _phCollaboration.GetParticipant();
            // Every participant the helper created is deleted through the factory, so the
            // collaboration starts without participants.
            foreach (var bpParticipant in lParticipant)
            {
                bpmeFactory.Delete(bpParticipant);
            }

            if (Name != null)
            {
                SetName(_phCollaboration, bpmeFactory);
            }

            return _phCollaboration;
        }

        internal void SetNode(IEnumerable<XmlProperty> properties)
        {
            var nodeId = "";
            // The properties are materialised once because they are read twice: once for the id
            // scan and once for the dictionary.
            var arrProperties = properties as XmlProperty[] ?? properties.ToArray();
            foreach (var property in arrProperties)
            {
                // The first property named bpmnid or id, whichever comes first, gives the key.
                // When there is neither, nodeId keeps its initial value.
                if (property.Name.Equals("bpmnid") || property.Name.Equals("id"))
                {
                    nodeId = property.Value;
                    break;
                }
            }

            // ToDictionary throws ArgumentException when two properties share a name. Example:
            // [name=A, id=n1] is stored under n1 as {name: A, id: n1}, and a later call with id n1
            // is ignored.
            var dic = arrProperties.ToDictionary(property => property.Name, property => property.Value);
            if (!DictNode.ContainsKey(nodeId))
            {
                DictNode.Add(nodeId, dic);
            }
        }


        /// <summary>
        /// Name 을 다시 셋팅한다.
        /// </summary>
        internal void SetName(BPMNImportModelElementFactory bpmeFactory)
        {
            SetName(_phCollaboration, bpmeFactory);
        }
    }
}
