using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// This class translates an extensionElement into an instance of the respective class.
    /// </summary>
    internal class BPMESupports : BPMNModelElement
    {
        private ELContainerAble _ohSrc;
        private ELElement _ohTarget;
        private string _targetRef;

        public BPMESupports(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }

        /// <summary>
        /// Stores the srcElement for later use.
        /// </summary>
        /// <param name="bpmeFactory"></param>
        /// <param name="ohContainer"></param>
        /// <returns></returns>
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // The container is the source of the supports relation built later.
            _ohSrc = ohContainer;
            return null;
        }

        /// <summary>
        /// Stores the targetRef for later use.
        /// </summary>
        /// <param name="txt"></param>
        internal override void SetText(string txt)
        {
            _targetRef = txt;
        }

        /// <summary>
        /// Gets the respective targetRef via a lookup and if the sourceRef exists too it creates the support rel.
        /// </summary>
        /// <param name="bpmeFactory"></param>
        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
            // Looked up after element creation so targets defined later in the file resolve.
            _ohTarget = bpmeFactory.LookupRef(_targetRef);
            // Without a source or a resolved target no relation is created and nothing is logged.
            if (_ohSrc != null && _ohTarget != null)
            {
                var ct = bpmeFactory.GetTemplate(typeof(BPSupportsRel), 0, Profilename, Stereotypename);
                BPSupportsRelHelper.Create(_ohSrc.Context, ct, _ohSrc, _ohTarget);
            }
        }
    }
}
