/*
 * Resolves a BPMN resource element to a resource element in the target model, reusing an existing
 * element of the same type and name where one exists. CreateChild maps Typename to a concrete
 * element type and its helper. It then searches the context for elements of that type named Name,
 * and prefers a match on Stereotypename when several are found. Only when nothing is found does it
 * create a new element through the helper's Create method, located by reflection. It then names
 * the new element and copies the optional attributes that fit its element kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.icw2class;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.therefore;
using SOLNONEX.Innovator.API.therefore.icw2model.datamodel;
using SOLNONEX.Innovator.Framework.NLS;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model {
	internal class BPMEResource : BPMNModelElement {

		public BPMEResource(List<XmlProperty> lProperties) : base(lProperties) {
			LProperties = lProperties;
		}


		internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer) {
			// Type names not listed below, including a missing one, keep these BRResource
			// defaults.
			Type createType = typeof(BRResource);//resolve at runtime
			Type helperType = typeof(BRResourceHelper);
			switch (Typename) {
				case "SOLNONEX.Innovator.API.icw2br.BROrgUnit":
					createType = typeof(BROrgUnit);
					helperType = typeof(BROrgUnitHelper);
					break;
				case "SOLNONEX.Innovator.API.icw2br.BRPerson":
					createType = typeof(BRPerson);
					helperType = typeof(BRPersonHelper);
					break;
				case "SOLNONEX.Innovator.API.icw2br.BRResource":
					createType = typeof(BRResource);
					helperType = typeof(BRResourceHelper);
					break;
				case "SOLNONEX.Innovator.API.icw2br.BRResourceCL":
					createType = typeof(BRResourceCL);
					helperType = typeof(BRResourceCLHelper);
					break;
				case "SOLNONEX.Innovator.API.icw2br.BRRole":
					createType = typeof(BRRole);
					helperType = typeof(BRRoleHelper);
					break;
				case "SOLNONEX.Innovator.API.icw2br.BRTechnical":
					createType = typeof(BRTechnical);
					helperType = typeof(BRTechnicalHelper);
					break;
				case "SOLNONEX.Innovator.API.icw2class.CLComponent":
					createType = typeof(CLComponent);
					helperType = typeof(CLComponentHelper);
					break;
				case "SOLNONEX.Innovator.API.icw2gc.GCConcept":
					createType = typeof(GCConcept);
					helperType = typeof(GCConceptHelper);
					break;
			}
			MERefAbleAsResource ohResource = null;
			//Try to find an existing resource with name first
			var refAbleFindTerm = new ARG_XFindPropertyTerm(false, K_VATTR.BaseElement_Name, K_OPERATOR.Equal, true, Name);
			var findVoclTypeTerm = new ARG_XFindVOCLTerm(false, createType, true);
			// The search requires both an exact Name match and the chosen element type.
			var findAndTerm = new ARG_XFindAndTerm(false, new List<ARG_XFindTerm>() { refAbleFindTerm, findVoclTypeTerm });

			var results = ELElementHelper.GetXFind(ohContainer.Context, null, false, false, false, findAndTerm);
			// With several hits, the first one whose stereotype name equals Stereotypename wins.
			// Otherwise the first result is returned. A found element is returned as it is,
			// without SetName or attribute copying.
			if (results.Count > 1) {
				//Filter for StereotypeName and use this if matching
				var refableResult = results.OfType<MEStereotypeAble>().Where(x => x.StereotypeName.Equals(Stereotypename)).ToList();
				if (refableResult.Any()) {
					return refableResult.FirstOrDefault();
				}
			}
			if (results.Any()) {
				return results.FirstOrDefault();
			}


			// Takes the first public method named Create that has at least three parameters and
			// whose second parameter is not MMStereotype. It is invoked as a static method with
			// context, template and container.
			foreach (var m in helperType.GetMethods()) {
				if (m.Name.Equals("Create")) {
					var p = m.GetParameters();
					if (p.Length < 3) continue;
					if (p[1].ParameterType == typeof(MMStereotype)) continue;//Wrong overload! there may be more
					//Resource could not be found so create it

					//Get Template by Stereotype
					MMCreateTemplate ohTemplate = bpmeFactory.GetTemplate(createType, 0, Profilename, Stereotypename);

					var parameters = new List<object>() {
						ohContainer.Context,
						ohTemplate,
						ohContainer
					};

					ohResource = m.Invoke(null, parameters.ToArray()) as MERefAbleAsResource;
					break;
				}
			}
			// When no overload fits, or the result is not an MERefAbleAsResource, null is returned
			// and nothing is named.
			if (ohResource == null) {
				return null;
			}

			SetName(ohResource, bpmeFactory);

			//CostsPerTime
			int costsPerTime = 0;
			// Each attribute is applied only when the lookup reports it; otherwise the element
			// keeps its own value.
			if (LookupIntegerAttribute("MERefAbleAsResource_CostsPerTime", ref costsPerTime))
				ohResource.CostsPerTime = costsPerTime;

			//CLComponent
			var ohCLComponent = ohResource as CLComponent;
			// These two flags apply only when the result is a CLComponent.
			if (ohCLComponent != null) {
				bool val = false;
				if (LookupBooleanAttribute("CLComponent_IsIndirectlyInstantiated", ref val))
					ohCLComponent.IsIndirectlyInstantiated = val;
				if (LookupBooleanAttribute("CLClass_IsActive", ref val))
					ohCLComponent.IsActive = val;
			}

			//BRResource
			var ohBRResource = ohResource as BRResource;
			if (ohBRResource != null) {
				bool val = false;
				if (LookupBooleanAttribute("BRResource_IsClass", ref val))
					ohBRResource.IsClass = val;
				if (LookupBooleanAttribute("BRResource_IsExternal", ref val))
					ohBRResource.IsExternal = val;
				var str = LookupAttribute("BRResource_ResourceType");
				if (str != null) {
					K_BR_RESOURCE_TYPE tmp;
					// If parsing fails, tmp holds the enum's default value, and that value is
					// still assigned.
					Enum.TryParse(str, out tmp);
					ohBRResource.ResourceType = tmp;
				}
				str = LookupAttribute("BRResource_EAddress");
				if (str != null)
					ohBRResource.EAddress = str;
			}

			//BRPerson
			var ohBRPerson = ohResource as BRPerson;
			// Name parts and title are copied only when their attribute lookup returns non-null.
			if (ohBRPerson != null) {
				var str = LookupAttribute("BRPerson_FirstName");
				if (str != null)
					ohBRPerson.FirstName = str;
				str = LookupAttribute("BRPerson_OtherNames");
				if (str != null)
					ohBRPerson.OtherNames = str;
				str = LookupAttribute("BRPerson_Surname");
				if (str != null)
					ohBRPerson.Surname = str;
				str = LookupAttribute("BRPerson_Title");
				if (str != null)
					ohBRPerson.Title = str;
				str = LookupAttribute("BRPerson_Gender");
				if (str != null) {
					K_BR_PERSON_GENDER tmp;
					// As with ResourceType, a gender that does not parse assigns the enum default.
					Enum.TryParse(str, out tmp);
					ohBRPerson.Gender = tmp;
				}
			}
			return ohResource;
		}
	}
}
