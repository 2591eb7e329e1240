/*
 * Holds one timer specification read from BPMN (its element identifier and its text) and writes it
 * onto a timer event definition. SetText stores the text and CreateChild applies both, so the text
 * must be set before CreateChild for the expression to be copied.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMETimeSpec : BPMNModelElement
    {
        private readonly string _identifier;
        private string _timeVal;

        public BPMETimeSpec(string identifier, List<XmlProperty> lProperties): base(lProperties)
        {
            _identifier = identifier;
            LProperties = lProperties;
        }

        /// <summary>
        /// Returns the container unchanged in every case; it is only modified when it is a
        /// BPTimerEventDefinition.
        /// </summary>
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            var eventDef = ohContainer as BPTimerEventDefinition;

            if (eventDef == null)
                return ohContainer;

            // An identifier other than the three listed leaves TimeExpressionType as it was.
            switch (_identifier)
            {
                case "timeDate":
                    eventDef.TimeExpressionType = K_BP_TIME_EXPRESSION_TYPE.timeDate;
                    break;
                case "timeDuration":
                    eventDef.TimeExpressionType = K_BP_TIME_EXPRESSION_TYPE.timeDuration;
                    break;
                case "timeCycle":
                    eventDef.TimeExpressionType = K_BP_TIME_EXPRESSION_TYPE.timeCycle;
                    break;
            }
            // Null or empty text keeps any expression already on the definition.
            if (!string.IsNullOrEmpty(_timeVal))
            {
                eventDef.TimeExpression = _timeVal;
            }

            return ohContainer;
        }

        internal override void SetText(string txt)
        {
            _timeVal = txt;
        }
    }
}
