/*
 * Imports a BPMN condition expression. SetText keeps the raw text and stores a one-line form of it
 * as Name, and CreateFlow attaches it to its container. On a sequence flow it either writes the
 * raw text onto the flow or, when the parent marks the condition as reused from a template, links
 * the flow to a shared BCExpression that it finds or creates in the enclosing package. For any
 * other container it finds or creates a BCExpression child, and makes it the term of a conditional
 * event definition.
 */
using System;
using System.Collections.Generic;

using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;


namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEConditionExpression : BpmeReusableElement
    {
        /// <summary>
        /// Raw text exactly as given to SetText; the flattened form goes to Name.
        /// </summary>
        string _conditionExpression;

        public BPMEConditionExpression(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }


        /// <summary>
        /// ConditionExpression 에 있는 텍스트를 이름으로 설정한다.
        /// </summary>
        internal override void SetText(string txt)
        {
            // txt must not be null, since Replace is called on it directly.
            _conditionExpression = txt;
            // Patterns with a leading or trailing space are replaced before bare line breaks, so a
            // break plus indentation becomes a single space. For example, "a\r\n b" becomes "a b",
            // and "a\nb" also becomes "a b".
            Name = _conditionExpression.Replace("\r\n ", " ");
            Name = Name.Replace(" \r\n ", " ");
            Name = Name.Replace(" \n", " ");
            Name = Name.Replace("\n ", " ");
            Name = Name.Replace("\r\n", " ");
            Name = Name.Replace("\n", " ");
            // Trim removes the space left where the text began or ended with a break.
            Name = Name.Trim();
        }


        /// <summary>
        /// 지정한 요소 밑에 Expression 을 생성한다.
        /// </summary>
        internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // Empty text creates nothing and returns null.
            if (string.IsNullOrEmpty(Name)) return null;

            BCExpression ohExpFind = null;
            //ohContainer 의 하위에서 Expression 을 찿아본다.
            //이미 Import 하면서 생성한 Expression 이 있을수 있다.

            var bpmeParent = Parent;

            var bpSequenceFlow = ohContainer as BPSequenceFlow;
            if (bpSequenceFlow != null)
            {
                // Walks up the owner chain to the first package. That package, not the flow,
                // becomes the container that is searched and that receives a shared expression.
                var ohOwner = (ELContAsgnAble)ohContainer;
                while (!(ohOwner is ELPackage))
                {
                    if (ohOwner == null)
                    {
                        break;
                    }

                    ohOwner = ohOwner.Owner as ELContAsgnAble;
                }
                ohContainer = ohOwner as ELContainerAble;
                // No package among the owners leaves nothing to attach to.
                if (ohContainer == null)
                {
                    return null;
                }

                // The parent element carries the reuse flag and the template id. The comparison
                // with "False" is case-sensitive, so any other flag value counts as reused when a
                // template id is present.
                var reusedStr = bpmeParent.LookupAttribute(K_VATTR.ReU.ToString());
                var templateUuid = bpmeParent.LookupAttribute(K_VATTR.TmpU.ToString());
                if (templateUuid == null
                    || "False".Equals(reusedStr))
                {
                    // A condition that is not reused keeps the raw, unflattened text on the flow
                    // itself.
                    bpSequenceFlow.IsConditionReused = false;
                    bpSequenceFlow.ConditionExpression = _conditionExpression;
                }
                else
                {
                    bpSequenceFlow.IsConditionReused = true;
                    // An expression already under the package is used as found, without comparing
                    // its TermDefinition.
                    ohExpFind = FindChild(bpmeFactory, ohContainer, typeof(BCExpression)) as BCExpression;
                    if (ohExpFind == null)
                    {
                        var tempExp = bpmeFactory.GetTemplate(typeof(BCExpression), 3, Profilename, Stereotypename);
                        // Otherwise each owning model is searched downward for an expression whose
                        // TermDefinition equals the template id. The first match ends both loops.
                        var models = bpSequenceFlow.GetOwnerTransitive<MEModel>();
                        foreach (var model in models)
                        {
                            var lExp = model.GetOwnedElementTransitiveDown<BCExpression>();
                            foreach (var exp in lExp)
                            {
                                var uuidTemplateExp = exp.TermDefinition;
                                if (uuidTemplateExp != null
                                    && uuidTemplateExp.Equals(templateUuid))
                                {
                                    ohExpFind = exp;
                                    break;
                                }
                            }
                            if (ohExpFind != null)
                            {
                                break;
                            }
                        }
                        if (ohExpFind == null)
                        {
                            // When none is found, a new expression is created in the package,
                            // named, and tagged with the template id, so later flows with the same
                            // id find it in the search above.
                            ohExpFind = BCExpressionHelper.Create(ohContainer.Context, tempExp, ohContainer);
                            try
                            {
                                // A rename failure is only logged; the expression is still tagged
                                // and linked.
                                ohExpFind.Name = Name;
                            }
                            catch (Exception ex)
                            {
                                bpmeFactory.LogWarning(ohExpFind
                                    , string.Format(NlsBPMNImport.BPMNRenameFailed, ohExpFind.MetaName, ohExpFind.DisplayName, Name, ex.Message));
                            }
                            ohExpFind.TermDefinition = templateUuid;
                        }
                    }

                    bpSequenceFlow.ConditionalExpression = ohExpFind;
                }
            }
            else if(ohContainer != null)
            {
                // For a container that is not a sequence flow, an existing child expression is
                // reused as is and not renamed.
                ohExpFind = FindChild(bpmeFactory, ohContainer, typeof(BCExpression)) as BCExpression;
                if (ohExpFind == null)
                {
                    var tempExp = bpmeFactory.GetTemplate(typeof(BCExpression), 3, Profilename, Stereotypename);
                    ohExpFind = BCExpressionHelper.Create(ohContainer.Context, tempExp, ohContainer);
                    var bppCEDefinition = ohContainer as BPConditionalEventDefinition;
                    // For a conditional event definition, the new expression becomes its only
                    // term.
                    if (bppCEDefinition != null)
                    {
                        var lTerm = new List<METerm>
                        {
                            ohExpFind
                        };
                        bppCEDefinition.SetTerm(lTerm);
                    }
                    try
                    {
                        ohExpFind.Name = Name;
                    }
                    catch (Exception ex)
                    {
                        bpmeFactory.LogWarning(ohExpFind
                            , string.Format(NlsBPMNImport.BPMNRenameFailed, ohExpFind.MetaName, ohExpFind.DisplayName, Name, ex.Message));
                    }
                }
            }

            // Null when Name was empty, when no package was found, when the container was null, or
            // when the text was stored directly on a sequence flow.
            return ohExpFind;
        }
    }
}
