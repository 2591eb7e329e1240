/*
 * Creates a BCProperty for a BPMN resource parameter, but only inside a BRResource container;
 * under any other container CreateChild returns null.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.therefore;
using SOLNONEX.Innovator.API.therefore.icw2model.datamodel;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model {
	internal class BPMEResourceParameter : BPMNModelElement {

		public BPMEResourceParameter(List<XmlProperty> lProperties) : base(lProperties) {
			LProperties = lProperties;
		}


		internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer) {
			//Only allow resource parameters to be placed on resources
			var ohResource = ohContainer as BRResource;
			BCProperty ohProperty = null;
			if (ohResource != null) {
				// The template is chosen by profile and stereotype, and the new property is named
				// through the shared SetName step.
				MMCreateTemplate ohTemplate = bpmeFactory.GetTemplate(typeof(BCProperty), 0, Profilename, Stereotypename);
				ohProperty = BCPropertyHelper.Create(ohContainer.Context, ohTemplate, ohContainer);

				SetName(ohProperty, bpmeFactory);
			}
			return ohProperty;
		}
	}
}
