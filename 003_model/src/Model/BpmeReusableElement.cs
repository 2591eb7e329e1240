/*
 * Base for imported elements that may reuse an existing model element instead of creating one.
 * FindChild works only when the model's ReuseGlobalElements flag is set. It searches the
 * container's context for elements of the given type whose name matches Name and returns a single
 * hit directly. Among several hits it picks the one whose owner chain meets the container's chain
 * soonest. A tie at the best distance, or no shared owner close enough, returns null, so the
 * caller creates a new element.
 */
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.common;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

// ReSharper disable once CheckNamespace
namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal abstract class BpmeReusableElement : BPMNModelElement
    {
        protected BpmeReusableElement(List<XmlProperty> lProperties)
            : base(lProperties)
        {
            LProperties = lProperties;
        }


        protected ELElement FindChild(BPMNImportModelElementFactory bpmnImportModelElementFactory, ELContainerAble ohContainerAble, System.Type typeChild)
        {
            if (!bpmnImportModelElementFactory.Model.ReuseGlobalElements)
                return null;

            // Candidates must match both the requested type and this element's Name, using a like
            // comparison.
            var findNameCriterion = new ARG_XFindPropertyTerm(false, api.PR_NAME, K_OPERATOR.like, true, Name);
            var findTypeCriterion = new ARG_XFindVOCLTerm(false, typeChild, false);
            var findWithTypeCriterion = new ARG_XFindAndTerm(false, new List<ARG_XFindTerm> {findTypeCriterion, findNameCriterion});

            List<ELElement> lReusableCandidates = ohContainerAble.Context.GetXFind(null, true, false, false, findWithTypeCriterion);
            if (!lReusableCandidates.Any())
                return null;
            if (lReusableCandidates.Count == 1)
                return lReusableCandidates.First();

            //nearest ancestor to this element as reusable element
            List<ELContainerAble> lTransitiveOwners = new List<ELContainerAble> {ohContainerAble};
            // The container chain starts with the container itself, followed by its transitive
            // owners.
            var ohAssignedContainer = ohContainerAble as ELContAsgnAble;
            if (ohAssignedContainer != null)
            {
                lTransitiveOwners.AddRange(ohAssignedContainer.GetOwnerTransitive<ELContainerAble>());
            }
            // Only a candidate whose distance is below the container chain's length can be chosen.
            int nMinDistance = lTransitiveOwners.Count;
            ELContAsgnAble ohHostForReusableElem = null;
            bool bMerke = false;
            foreach (ELElement ohReusableCandidate in lReusableCandidates)
            {
                var ohAssignedReusableElement = ohReusableCandidate as ELContAsgnAble;
                // Candidates that cannot be assigned to a container are skipped.
                if (ohAssignedReusableElement == null)
                    continue;

                List<ELContainerAble> lAsssignedHostsOfReusableElement = ohAssignedReusableElement.GetOwnerTransitive<ELContainerAble>();
                // With no shared owner, the distance is the sum of both chain lengths, which never
                // beats the starting bound.
                int tmpDistance = lAsssignedHostsOfReusableElement.Count + lTransitiveOwners.Count;
                foreach (ELContainerAble ohCand in lAsssignedHostsOfReusableElement)
                {
                    int indexOfMatch = lTransitiveOwners.IndexOf(ohCand);
                    if (indexOfMatch > -1)
                    {
                        // Distance is the first shared owner's position in the candidate's chain
                        // plus its position in the container chain. For example, container chain
                        // [C, P, R] with candidate X owned by [P, R] gives 0+1=1, and candidate Y
                        // owned by [R] gives 0+2=2, so X wins.
                        tmpDistance = lAsssignedHostsOfReusableElement.IndexOf(ohCand) + indexOfMatch;
                        break;
                    }
                }

                // An equal distance marks a tie; a later, strictly smaller distance clears it.
                if (tmpDistance == nMinDistance)
                {
                    bMerke = true;
                }
                if (tmpDistance < nMinDistance)
                {
                    nMinDistance = tmpDistance;
                    ohHostForReusableElem = ohAssignedReusableElement;
                    bMerke = false;
                }
            }

            // The chosen candidate itself is returned, or null if the best distance was tied.
            return (!bMerke) ? ohHostForReusableElem : null;
        }
    }
}
