/*
 * Exports a BPMN message element at sort level 3. The name is written only when set, followed by
 * the base attributes. There are no overrides for children or extra nested elements here.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    /// <summary>
    /// Description of BPMNMessage.
    /// </summary>
    class BPMNMessage : BPMNModelElement
    {
        #region C'tor

        public BPMNMessage(ELElement ohElem) : base(ohElem)
        {
        }
        #endregion

        internal override string ElementTag
        {
            get
            {
                return "message";
            }
        }
        protected override int SortLevel
        {
            get
            {
                return 3;
            }
        }
        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            GetNameIfSet(elemSelf);
            base.AddAttributes(document, elemSelf);
        }
    }
}
