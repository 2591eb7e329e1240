/*
 * Maps the event definition's stored type to the XML tag name of its BPMN event definition
 * element, as part of the partial BPMNEventDefinition class.
 */
using SOLNONEX.Innovator.API.icw2bp;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
	internal partial class BPMNEventDefinition
	{
		#region Private Methods

		/// <summary>
		/// The BPMN tag of the event definition for its type.
		/// </summary>
		private string GetEventDefinitionType()
		{
			// Ten types have their own tag; ERROR_CATCH, for example, yields errorEventDefinition.
			switch (_eventDefinitiontype)
			{
				case K_BP_EVENTDEFINITION_TYPE.BP_EVENTDEFINITION_TYPE_MESSAGE:
					return "messageEventDefinition";
				case K_BP_EVENTDEFINITION_TYPE.CANCEL:
					return "cancelEventDefinition";
				case K_BP_EVENTDEFINITION_TYPE.COMPENSATE:
					return "compensateEventDefinition";
				case K_BP_EVENTDEFINITION_TYPE.CONDITIONAL:
					return "conditionalEventDefinition";
				case K_BP_EVENTDEFINITION_TYPE.ERROR_CATCH:
					return "errorEventDefinition";
				case K_BP_EVENTDEFINITION_TYPE.ESCALATION:
					return "escalationEventDefinition";
				case K_BP_EVENTDEFINITION_TYPE.LINK:
					return "linkEventDefinition";
				case K_BP_EVENTDEFINITION_TYPE.TIMER:
					return "timerEventDefinition";
				case K_BP_EVENTDEFINITION_TYPE.Signal:
					return "signalEventDefinition";
				case K_BP_EVENTDEFINITION_TYPE.Terminate:
					return "terminateEventDefinition";
				// Any other value, including one with no case above, gets the generic
				// eventDefinition tag.
				default:
					return "eventDefinition";
			}
		}

		#endregion Private Methods
	}
}
