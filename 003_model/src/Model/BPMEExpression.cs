/*
 * Applies a BPMN expression to the model element that contains it, and the XML element name passed
 * as identifier chooses the target. CreateChild reads _stringVal, so SetText must have stored the
 * expression body before CreateChild runs. The body becomes a completion condition, a loop
 * cardinality or a loop condition, or, for a transformation, the definition of a new BCExpression
 * attached to a data association. An unsupported container raises a BPMNImportException, an
 * identifier matching none of the four names is ignored, and no child element is returned.
 */
using System;
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
  internal class BPMEExpression : BPMNModelElement
  {
    private readonly string _identifier;
    private string _stringVal;

    public BPMEExpression(string identifier, List<XmlProperty> lProperties) : base(lProperties)
    {
      LProperties = lProperties;
      _identifier = identifier;
    }

    internal override ELElement CreateChild
      (BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
    {
      // A completion condition goes to an ad-hoc sub-process or to a multi-instance loop; any
      // other container raises an error.
      if (_identifier.Equals(BPMNSchema.BPMNCompletionCondition.Name))
      {
        if (ohContainer is BPSubProcess)
        {
          (ohContainer as BPSubProcess).AdHocCompletionCondition = _stringVal;
        }
        else if (ohContainer is BPMultiInstLoopCharx)
        {
          (ohContainer as BPMultiInstLoopCharx).CompletionCondition = _stringVal;
        }
        else
        {
          throw new BPMNImportException("Cannot evaluate '" + _identifier +
                                        "' for container '" + ohContainer.DisplayName + "'", false);
        }
      }
      else if (_identifier.Equals(BPMNSchema.BPMNLoopCardinality.Name))
      {
        // Loop cardinality is accepted only on a multi-instance loop.
        if (ohContainer is BPMultiInstLoopCharx)
        {
          (ohContainer as BPMultiInstLoopCharx).LoopCardinality = _stringVal;
        }
        else
        {
          throw new BPMNImportException("Cannot evaluate '" + _identifier +
                                        "' for container '" + ohContainer.DisplayName + "'", false);
        }
      }

      else if (_identifier.Equals(BPMNSchema.BPMNLoopCondition.Name))
      {
        // The as-cast gives null for a container of another type or for a null container, and the
        // message then falls back to "no container".
        var loop = ohContainer as BPStdLoopCharx;
        if (loop != null)
        {
          loop.LoopCondition = _stringVal;
        }
        else
        {
          throw new BPMNImportException("Cannot evaluate '" + _identifier + "' for container '" + ((ohContainer != null) ? ohContainer.DisplayName : "no container") + "'", false);
        }
      }

      else if (_identifier.Equals(BPMNSchema.BPMNTransformation.Name))
      {
        if (ohContainer is BPDataIOAssociation datatransf)
        {
          // The template is chosen by the transformation expression kind together with this
          // element's profile and stereotype names.
          var bpcTemplate = bpmeFactory.GetTemplate(typeof(BCExpression),
            (int)K_BC_EXPRESSION_TYPE.BC_EXPRESSION_TRANSFORMATION, Profilename, Stereotypename);
          BCExpression ohExp = BCExpressionHelper.Create(ohContainer.Context, bpcTemplate, ohContainer);
          // A missing or empty language attribute leaves the expression's language as the template
          // created it.
          var lang = LookupAttribute("language");
          if (!string.IsNullOrEmpty(lang))
          {
            ohExp.TermDefinitionLanguage = lang;
          }
          // An empty body leaves TermDefinition unset, but the expression is still attached to the
          // association.
          if (!string.IsNullOrEmpty(_stringVal))
          {
            ohExp.TermDefinition = _stringVal;
          }
          datatransf.TransformExpression = ohExp;
        }
        else
        {
          throw new BPMNImportException("Cannot evaluate '" + _identifier + "' for container '" + ((ohContainer != null) ? ohContainer.DisplayName : "no container") + "'", false);
        }
      }
      return null;
    }

    internal override void SetText(string txt)
    {
      _stringVal = txt;
    }
  }
}
