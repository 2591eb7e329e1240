/*
 * Exports a BPMessageFlow as a BPMN messageFlow at sort level 26. AddAttributes resolves the
 * source, target and referenced message through the Cache and writes them as unique-id attributes.
 * GetAdditionalElements returns that same message so it can be exported with the flow. GetChildren
 * returns null rather than an empty sequence.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using System.Collections.Generic;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    /// <summary>
    /// Description of BPMNMessageFlow.
    /// </summary>
    class BPMNMessageFlow : BPMNModelElement
    {
        #region C'tor

        public BPMNMessageFlow(ELElement ohElem) : base(ohElem)
        {
        }
    #endregion
    
        internal override string ElementTag
        {
            get
            {
                return "messageFlow";
            }
        }

        internal override void AddAttributes(XmlDocument document,
                                             XmlElement elemSelf)
        {
            BPMessageFlow messageFlow = MOh as BPMessageFlow;
            

            if (messageFlow == null)
            {
                return;
            }
            // The as-cast turns a referenced element that is not a BPMessage into null. The flow
            // is then treated as having no message.
            var message = Cache.Instance.GetElement(messageFlow, K_VW2.kVW2_MESSAGE_REF) as BPMessage;
          
            GetNameIfChanged(elemSelf, message);

            // The source prefers kVW2_LAST_BP_ACTIVITY and falls back to kVW2_SOURCE_REF only when
            // that lookup is null. The target likewise prefers kVW2_BP_ACTIVITY over
            // kVW2_TARGET_REF.
            ELElement source = Cache.Instance.GetElement(messageFlow, K_VW2.kVW2_LAST_BP_ACTIVITY) ??
                Cache.Instance.GetElement(messageFlow, K_VW2.kVW2_SOURCE_REF);
            elemSelf.SetAttribute("sourceRef", Cache.Instance.GetUniqueId(source));
            ELElement target = Cache.Instance.GetElement(messageFlow, K_VW2.kVW2_BP_ACTIVITY) ??
                Cache.Instance.GetElement(messageFlow, K_VW2.kVW2_TARGET_REF);
            elemSelf.SetAttribute("targetRef", Cache.Instance.GetUniqueId(target));

            // messageRef is written only when a BPMessage is referenced; sourceRef and targetRef
            // are written unconditionally.
            if (message != null)
            {
                elemSelf.SetAttribute("messageRef", Cache.Instance.GetUniqueId(message));
            }

            base.AddAttributes(document, elemSelf);
        }

        internal override IEnumerable<ELElement> GetChildren()
        {
            return null; // no children
        }

        internal override IEnumerable<ELElement> GetAdditionalElements()
        {
            var rRet = new List<ELElement>();
            BPMessageFlow bmf = MOh as BPMessageFlow;
            

            if (bmf == null)
            {
                return rRet;
            }

            // This is the same lookup and cast as in AddAttributes, so the additional element is
            // exactly the message named by messageRef.
            BPMessage message = Cache.Instance.GetElement(bmf, K_VW2.kVW2_MESSAGE_REF) as BPMessage;
            if (message != null)
            {
                rRet.Add(message);
            }
            return rRet;
        }

        protected override int SortLevel
        {
            get
            {
                return 26;
            }
        }
    }
}
