/*
 * Creates or reuses the resource behind a BPMN partnerEntity or partnerRole element. Typename
 * selects the resource class and its helper. An existing element with the same name and type is
 * reused, preferring one whose stereotype name matches. Otherwise a new one is created through the
 * helper's Create method, found by reflection, and then receives the name, costs and type-specific
 * attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.icw2class;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
	internal class BPMEPartner : BPMNModelElement
	{
		/// <summary>
		/// The element tag that was read, compared against the partnerEntity and partnerRole names.
		/// </summary>
		internal string Tag { get; set; }

		public BPMEPartner(string identifier, IEnumerable<XmlProperty> lProperties) : base(lProperties)
		{
			this.Tag = identifier;
		}

		internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
		{

			if (Tag.Equals(BPMNSchema.BPMNPartnerEntity.Name) || Tag.Equals(BPMNSchema.BPMNPartnerRole.Name))
			{
				var typeRes = typeof(BRResource);
				var typeResHelper = typeof(BRResourceHelper);
				// An unknown or empty Typename keeps the BRResource defaults.
				switch (Typename)
				{
					case "SOLNONEX.Innovator.API.icw2br.BROrgUnit":
						typeRes = typeof(BROrgUnit);
						typeResHelper = typeof(BROrgUnitHelper);
						break;
					case "SOLNONEX.Innovator.API.icw2br.BRPerson":
						typeRes = typeof(BRPerson);
						typeResHelper = typeof(BRPersonHelper);
						break;
					case "SOLNONEX.Innovator.API.icw2br.BRResource":
						typeRes = typeof(BRResource);
						typeResHelper = typeof(BRResourceHelper);
						break;
					case "SOLNONEX.Innovator.API.icw2br.BRResourceCL":
						typeRes = typeof(BRResourceCL);
						typeResHelper = typeof(BRResourceCLHelper);
						break;
					case "SOLNONEX.Innovator.API.icw2br.BRRole":
						typeRes = typeof(BRRole);
						typeResHelper = typeof(BRRoleHelper);
						break;
					case "SOLNONEX.Innovator.API.icw2br.BRTechnical":
						typeRes = typeof(BRTechnical);
						typeResHelper = typeof(BRTechnicalHelper);
						break;
					case "SOLNONEX.Innovator.API.icw2class.CLComponent":
						typeRes = typeof(CLComponent);
						typeResHelper = typeof(CLComponentHelper);
						break;
					case "SOLNONEX.Innovator.API.icw2gc.GCConcept":
						typeRes = typeof(GCConcept);
						typeResHelper = typeof(GCConceptHelper);
						break;
				}

				MERefAbleAsResource elemRes = null;
				var findName = new ARG_XFindPropertyTerm(false, K_VATTR.NAME, K_OPERATOR.P_EQ, true, Name);
				var findType = new ARG_XFindVOCLTerm(false, typeRes, true);
				var predicateExisting = new ARG_XFindAndTerm(false, new List<ARG_XFindTerm> { findName, findType });
				IList<ELElement> searchScope = null;
				var existingElements = ELElementHelper.GetXFind(ohContainer.Context, searchScope, false, false, false, predicateExisting);
				// With several matches, one whose stereotype name equals Stereotypename wins;
				// otherwise the first match is returned. A reused element receives none of the
				// attributes below.
				if (existingElements.Count > 1)
				{
					var existingElementWithStereotype = existingElements
						.OfType<MEStereotypeAble>()
						.Where(x => x.StereotypeName.Equals(Stereotypename))
						.ToList();
					if (existingElementWithStereotype.Any()) return existingElementWithStereotype.FirstOrDefault();
				}

				if (existingElements.Any()) return existingElements.FirstOrDefault();

				// Takes the first public Create overload found that has at least three parameters
				// and a second parameter that is not an MMStereotype, and calls it with the
				// context, the template and the container.
				foreach (var method in typeResHelper.GetMethods())
				{
					if (!method.Name.Equals("Create")) continue;
					var parameterInfos = method.GetParameters();
					if (parameterInfos.Length < 3 || parameterInfos[1].ParameterType == typeof(MMStereotype)) continue;
					var tplRes = bpmeFactory.GetTemplate(typeRes, 0, Profilename, Stereotypename);
					object[] args = { ohContainer.Context, tplRes, ohContainer };
					elemRes = method.Invoke(null, args) as MERefAbleAsResource;
					break;
				}

				// If no matching Create exists or the result is not a resource, nothing is
				// created.
				if (elemRes == null) return null;
				SetName(elemRes, bpmeFactory);
				var iVint = default(int);
				// The same attribute names serve several resource kinds; each block applies only
				// when the created element has that type.
				if (LookupIntegerAttribute("MERefAbleAsResource_CostsPerTime", ref iVint)) elemRes.CostsPerTime = iVint;

				if (elemRes is CLComponent component)
				{
					var bVal = default(bool);
					if (LookupBooleanAttribute("CLComponent_IsIndirectlyInstantiated", ref bVal))
						component.IsIndirectlyInstantiated = bVal;
					if (LookupBooleanAttribute("CLClass_IsActive", ref bVal)) component.IsActive = bVal;
				}

				if (elemRes is BRResource brResource)
				{
					var bVal = default(bool);
					if (LookupBooleanAttribute("BRResource_IsClass", ref bVal)) brResource.IsClass = bVal;
					if (LookupBooleanAttribute("BRResource_IsExternal", ref bVal)) brResource.IsExternal = bVal;

					var sVal = LookupAttribute("BRResource_ResourceType");
					if (sVal != null)
					{
						// A value that does not parse leaves the enum's default value, which is
						// still assigned.
						Enum.TryParse(sVal, out K_BR_RESOURCE_TYPE resType);
						brResource.ResourceType = resType;
					}

					sVal = LookupAttribute("BRResource_EAddress");
					if (sVal != null) brResource.EAddress = sVal;
				}

				if (elemRes is BRPerson brPerson)
				{
					var sVal = LookupAttribute("BRPerson_FirstName");
					if (sVal != null) brPerson.FirstName = sVal;

					sVal = LookupAttribute("BRPerson_OtherNames");
					if (sVal != null) brPerson.OtherNames = sVal;

					sVal = LookupAttribute("BRPerson_Surname");
					if (sVal != null) brPerson.Surname = sVal;

					sVal = LookupAttribute("BRPerson_Title");
					if (sVal != null) brPerson.Title = sVal;

					sVal = LookupAttribute("BRPerson_Gender");
					if (sVal != null)
					{
						Enum.TryParse(sVal, out K_BR_PERSON_GENDER genType);
						brPerson.Gender = genType;
					}
				}

				return elemRes;
			}

			// Any other tag aborts the import with an exception naming the tag.
			throw new BPMNImportException("Unbekanntes Tag " + Tag, true);
		}

	}
}
