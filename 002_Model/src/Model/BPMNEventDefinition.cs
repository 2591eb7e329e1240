/*
 * Turns one event definition into its BPMN definition element. The constructor fixes the
 * definition type once: it prefers the cached value and falls back to the element's own
 * EventDefinitionType when the cached value reads UNDEFINED. Every later method branches on that
 * type. AddAttributes writes id references to the linked message, activity, signal, error and
 * escalation. AddElement appends the nested operationRef, link source and target, condition or
 * timer element after the base content. GetAdditionalElements returns the same linked elements,
 * plus the operation and its data item definition.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
	/// <summary>
	/// BPMN model element that represents an BPMN EventDefinition.
	/// Represents BP_EVENT_DEFINITION elements.
	/// </summary>
	internal partial class BPMNEventDefinition : BPMNModelElement
	{
		#region Attributes

		/// <see cref="BPEventDefinition.EventDefinitionType"/>
		private readonly K_BP_EVENTDEFINITION_TYPE _eventDefinitiontype;

		#endregion Attributes

		#region Constructors

		/// <summary>
		/// The default constructor.
		/// </summary>
		public BPMNEventDefinition(ELElement ohElem) : base(ohElem)
		{
			// For any other element type, the field keeps the enum's default value.
			if (ohElem is BPEventDefinition ohEventDefinition)
			{
				_eventDefinitiontype = (K_BP_EVENTDEFINITION_TYPE)Cache.Instance.GetInt(ohEventDefinition, K_CW2.BP_EVENT_DEFINITION_TYPE);
				// For example, a cached type of UNDEFINED with an EventDefinitionType of TIMER
				// ends up as TIMER, while any cached value other than UNDEFINED is kept.
				if (_eventDefinitiontype == K_BP_EVENTDEFINITION_TYPE.UNDEFINED)
					_eventDefinitiontype = ohEventDefinition.EventDefinitionType;
			}
		}

		#endregion Constructors

		#region Properties

		/// <inheritdoc cref="BPMNModelElement.ElementTag"/>
		internal override string ElementTag => GetEventDefinitionType();

		protected override int SortLevel => 34;

		#endregion Properties

		#region Public Methods

		/// <see cref="BPMNModelElement.AddAttributes(XmlDocument, XmlElement)"/>
		internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
		{
			if (MOh is BPEventDefinition ohEventDefinition)
			{
				// A messageRef is written for any definition type that has a linked message, not
				// only for message definitions.
				var occurrenceRef = Cache.Instance.Get(ohEventDefinition, K_VW2.BP_EVENT_DEFINITION_CALLS_BP_MESSAGE);
				if (occurrenceRef != null)
					elemSelf.SetAttribute("messageRef", Cache.Instance.GetUniqueId(occurrenceRef));

				// Only SEND definitions get waitForCompletion and activityRef; other types ignore
				// a linked activity here.
				if(_eventDefinitiontype == K_BP_EVENTDEFINITION_TYPE.SEND)
				{
					elemSelf.SetAttribute("waitForCompletion", ohEventDefinition.IsWaitForCompletion.ToString().ToLower());
					var activity = Cache.Instance.Get(ohEventDefinition, K_VW2.BP_EVENT_DEFINITION_HAS_BP_ACTIVITY);
					if(activity != null)
						elemSelf.SetAttribute("activityRef", Cache.Instance.GetUniqueId(activity));
				}

				// Like messageRef, signalRef depends only on whether a signal is linked, whatever
				// the definition type.
				var triggeringSignal = Cache.Instance.Get(ohEventDefinition, K_VW2.BP_EVENT_DEFINITION_CALLS_SIGNAL);
				if (triggeringSignal != null)
					elemSelf.SetAttribute("signalRef", Cache.Instance.GetUniqueId(triggeringSignal));

				// Error and escalation references depend on the type: a linked error on a
				// definition that is not ERROR_CATCH is not written.
				if (_eventDefinitiontype == K_BP_EVENTDEFINITION_TYPE.ERROR_CATCH)
				{
					var errorRef = Cache.Instance.Get(ohEventDefinition, K_VW2.BP_EVENT_DEFINITION_CALLS_BP_ERROR);
					if (errorRef != null)
						elemSelf.SetAttribute("errorRef", Cache.Instance.GetUniqueId(errorRef));
				}
				else if (_eventDefinitiontype == K_BP_EVENTDEFINITION_TYPE.ESCALATION)
				{
					var escalationRef = Cache.Instance.Get(ohEventDefinition, K_VW2.BP_EVENT_DEFINITION_CALLS_BP_ESCALATION);
					if (escalationRef != null)
						elemSelf.SetAttribute("escalationRef", Cache.Instance.GetUniqueId(escalationRef));
				}
			}
			// The base attributes are added even when the wrapped element is not a
			// BPEventDefinition.
			base.AddAttributes(document, elemSelf);
		}

		/// <inheritdoc cref="BPMNModelElement.AddElement(XmlDocument, XmlElement)"/>
		internal override void AddElement(XmlDocument document, XmlElement elemSelf)
		{
			// The base content is written first, so operationRef and the type-specific children
			// follow it.
			base.AddElement(document, elemSelf);

			var definition = MOh as BPEventDefinition;
			var operation = Cache.Instance.Get(definition, K_VW2.BP_EVENT_DEFINITION_CALLS_BP_OPERATION);
			if (operation != null)
			{
				var operationRefElement = document.CreateElement(Namespace.BPMN.Prefix, "operationRef", Namespace.BPMN.URI);
				elemSelf.AppendChild(operationRefElement);
				var txtNode = document.CreateTextNode(Cache.Instance.GetUniqueId(operation));
				operationRefElement.AppendChild(txtNode);
			}

			// GetName runs for every LINK definition, but the source and target entries are
			// written only when the element is a BPLinkEventDefinition.
			if (_eventDefinitiontype == K_BP_EVENTDEFINITION_TYPE.LINK)
			{
				var ohLinkEvent = MOh as BPLinkEventDefinition;
				GetName(elemSelf);
				if (ohLinkEvent != null)
				{
					var sourceOccurrence = ((BPEventDefinition)ohLinkEvent).GetCatchingEventNode();
					var targetOccurrence = ((BPEventDefinition)ohLinkEvent).GetThrowingEventNode();
					// Throwing event nodes become source entries and catching event nodes become
					// target entries, each holding the node's unique id as text. For example, two
					// throwing nodes and one catching node give source, source, target.
					foreach (var target in targetOccurrence)
					{
						var targetElement = document.CreateElement(Namespace.BPMN.Prefix, "source", Namespace.BPMN.URI);
						elemSelf.AppendChild(targetElement);
						var txtNode = document.CreateTextNode(Cache.Instance.GetUniqueId(target));
						targetElement.AppendChild(txtNode);
					}
					foreach (var source in sourceOccurrence)
					{
						var sourceElement = document.CreateElement(Namespace.BPMN.Prefix, "target", Namespace.BPMN.URI);
						elemSelf.AppendChild(sourceElement);
						var txtNode = document.CreateTextNode(Cache.Instance.GetUniqueId(source));
						sourceElement.AppendChild(txtNode);
					}
				}
			}
			else if (_eventDefinitiontype == K_BP_EVENTDEFINITION_TYPE.CONDITIONAL)
			{
				// The condition element is always appended for a CONDITIONAL definition, and it
				// stays empty when no expression text is found.
				var conditionElement = document.CreateElement(Namespace.BPMN.Prefix, "condition", Namespace.BPMN.URI);
				elemSelf.AppendChild(conditionElement);
				var conditionalEvent = definition as BPConditionalEventDefinition;
				// A reused condition takes its text from the expression's term definition;
				// otherwise the definition's own EventExpression supplies the text.
				if (conditionalEvent != null && conditionalEvent.IsConditionReused && conditionalEvent.Expression != null)
				{
					var condition = conditionalEvent.Expression as BCExpression;
					if (condition != null)
					{
						var conditionDefinition = ((BCTerm)condition).TermDefinition;
						// A null or empty term definition leaves the condition element without
						// text.
						if (!String.IsNullOrEmpty(conditionDefinition))
						{
							var txtNode = document.CreateTextNode(conditionDefinition);
							conditionElement.AppendChild(txtNode);
						}
					}
				}
				else if (conditionalEvent != null)
				{
					var eventExpression = ((BPEventDefinition)conditionalEvent).EventExpression;
					if (!String.IsNullOrEmpty(eventExpression))
					{
						var txtNode = document.CreateTextNode(eventExpression);
						conditionElement.AppendChild(txtNode);
					}
				}
			}
			else if (_eventDefinitiontype == K_BP_EVENTDEFINITION_TYPE.TIMER)
			{
				// An expression type other than CYCLE, DATE or DURATION leaves this placeholder as
				// the element name.
				var timeType = "unknown time type";
				// For a TIMER definition whose element is not a BPTimerEventDefinition, no time
				// element is written at all.
				if (MOh is BPTimerEventDefinition ohTimerEvent)
				{
					var expressionType = (K_BP_TIME_EXPRESSION_TYPE)Cache.Instance.GetInt(ohTimerEvent, K_CW2.BP_TIME_EXPRESSION_TYPE);

					switch (expressionType)
					{
						case K_BP_TIME_EXPRESSION_TYPE.CYCLE:
							timeType = "timeCycle";
							break;
						case K_BP_TIME_EXPRESSION_TYPE.DATE:
							timeType = "timeDate";
							break;
						case K_BP_TIME_EXPRESSION_TYPE.DURATION:
							timeType = "timeDuration";
							break;
					}
					var triggeringTimeTime = document.CreateElement(Namespace.BPMN.Prefix, timeType, Namespace.BPMN.URI);
					elemSelf.AppendChild(triggeringTimeTime);
					var expression = ohTimerEvent.TimeExpression;
					// The time element is kept even when TimeExpression is null or empty; it then
					// has no text.
					if (!String.IsNullOrEmpty(expression))
					{
						var txtNode = document.CreateTextNode(expression);
						triggeringTimeTime.AppendChild(txtNode);

					}
				}
			}
		}

		#endregion Public Methods

		#region Protected Methods

		internal override IEnumerable<ELElement> GetAdditionalElements()
		{
			var result = new List<ELElement>();

			var ohElement = MOh as BPEventDefinition;

			// All six lookups run before the null check below, so they are made even when
			// ohElement is null.
			var signalRef = Cache.Instance.Get(ohElement, K_VW2.BP_EVENT_DEFINITION_CALLS_SIGNAL);
			var operation = Cache.Instance.Get(ohElement, K_VW2.BP_EVENT_DEFINITION_CALLS_BP_OPERATION);
			var activity = Cache.Instance.Get(ohElement, K_VW2.BP_EVENT_DEFINITION_HAS_BP_ACTIVITY);
			var messageRef = Cache.Instance.Get(ohElement, K_VW2.BP_EVENT_DEFINITION_CALLS_BP_MESSAGE);
			var errorRef = Cache.Instance.Get(ohElement, K_VW2.BP_EVENT_DEFINITION_CALLS_BP_ERROR);
			var escalationRef = Cache.Instance.Get(ohElement, K_VW2.BP_EVENT_DEFINITION_CALLS_BP_ESCALATION);

			// An element that is not a BPEventDefinition produces an empty list.
			if (ohElement == null) return result;

			// The order is signal, message, error, escalation, activity, then operation, and any
			// absent link is skipped.
			if (signalRef != null)
				result.Add(signalRef);

			if (messageRef != null)
				result.Add(messageRef);

			if (errorRef != null)
				result.Add(errorRef);

			if (escalationRef != null)
				result.Add(escalationRef);

			if (activity != null)
				result.Add(activity);

			if (operation != null)
			{
				result.Add(operation);
				// The operation's linked element under this relationship is added right after the
				// operation, and only when an operation exists.
				var type = Cache.Instance.Get(operation, K_VW2.BP_MESSAGE_HAS_DATA_ITEM_DEFINITION_RELATIONSHIP);
				if (type != null)
					result.Add(type);
			}

			return result;
		}

		#endregion Protected Methods
	}
}
