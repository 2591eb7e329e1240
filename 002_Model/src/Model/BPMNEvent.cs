/*
 * Turns one business-process event node into a BPMN start, end, intermediate or boundary event
 * element. The constructor reads the event type once, and ElementTag, AddAttributes and
 * GetChildren all branch on it. ToXml appends the element to its parent, fills in attributes,
 * description, extension and nested content, then serializes LChildren inside it. GetChildren
 * returns the owned event definitions and the data objects that suit the event type. It also
 * appends incoming, outgoing and event-definition reference children as a side effect.
 * GetOwnedFlows and GetAdditionalElements expose the owned sequence flows and the elements the
 * event refers to.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
	/// <summary>
	/// BPMN model element that represents an Occurrence.
	/// Represents BP_EVENT_NODE elements.
	/// </summary>
	internal class BPMNEvent : BPMNFlowElement
	{
		/// <see cref="BPEventNode.EventType"/>
		private readonly K_BP_EVENT_TYPE _eventType;

		#region Constructors

		/// <summary>
		/// The default constructor.
		/// </summary>
		/// <remarks>Used when the creation already handled the instance validation.</remarks>
		/// <param name="ohElem">The described occurrence element.</param>
		public BPMNEvent(ELElement ohElem)
			: base(ohElem)
		{
			// If the wrapped element is not a BPEventNode, _eventType keeps the enum's default
			// value.
			if (MOh is BPEventNode ohEvent)
				_eventType = (K_BP_EVENT_TYPE)Cache.Instance.GetInt(ohEvent, K_CW2.BP_EVENT_TYPE);
		}

		#endregion Constructors

		#region Properties

		internal override string ElementTag
		{
			get
			{
				// An event type that none of the cases below matches leaves this placeholder as
				// the tag name.
				var result = "unknown event type";
				switch (_eventType)
				{
					case K_BP_EVENT_TYPE.BOUNDARY:
						result = "boundaryEvent";
						break;
					case K_BP_EVENT_TYPE.END:
						result = "endEvent";
						break;
					case K_BP_EVENT_TYPE.INTERMEDIATE_CATCHING:
						result = "intermediateCatchEvent";
						break;
					case K_BP_EVENT_TYPE.INTERMEDIATE_THROWING:
						result = "intermediateThrowEvent";
						break;
					case K_BP_EVENT_TYPE.START:
						result = "startEvent";
						break;
				}
				return result;
			}
		}

		/// <summary>
		/// Uses the same sort level, 4, as BPMNGateway.
		/// </summary>
		protected override int SortLevel => 4;

		#endregion Properties

		#region Public Methods

		internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
		{
			// Children are serialized only after the attributes, description, extension and
			// AddElement output, so their elements follow that content in document order.
			var element = document.CreateElement(Namespace.BPMN.Prefix, ElementTag, Namespace.BPMN.URI);
			root.AppendChild(element);

			AddAttributes(document, element);
			AddDescription(element);
			AddExtension(document, element, handler);
			AddElement(document, element);
			foreach (var child in LChildren)
				child.ToXml(document, element, handler);
		}

		#endregion Public Methods

		#region Protected Methods

		internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
		{
			if (!(MOh is BPEventNode ohElement)) return;
			if (_eventType == K_BP_EVENT_TYPE.BOUNDARY)
			{
				// bool.ToString gives "True" or "False", and lowercasing turns that into the XML
				// boolean form "true" or "false".
				elemSelf.SetAttribute("cancelActivity", ohElement.IsInterrupting.ToString().ToLower());
				if (ohElement.ActivityNode != null)
					elemSelf.SetAttribute("attachedToRef", Cache.Instance.GetUniqueId(ohElement.ActivityNode));
			}
			else if (Cache.Instance.Is(ohElement, K_CW2.BP_PARALLEL_MULTIPLE))
			{
				// Boundary events never get parallelMultiple, because this branch is reached only
				// for other event types.
				elemSelf.SetAttribute("parallelMultiple", true.ToString().ToLower());
			}
			GetNameFromElements(elemSelf, K_VW2.BP_EVENT_TRIGGERS_BP_EVENT_DEFINITION_RELATIONSHIP);
			// The base call comes last, so the name step of BPMNFlowElement and the shared
			// attributes run after the event-specific ones.
			base.AddAttributes(document, elemSelf);
		}

		internal override IEnumerable<ELElement> GetChildren()
		{
			var result = new List<ELElement>();
			// A non-event element yields an empty list, and no reference children are appended.
			if (!(MOh is BPEventNode ohElement)) return result;

			// The same owned list feeds the definition filter, the data-object filter and the
			// later Contains check.
			var owned = Cache.Instance.GetList(ohElement, K_VW2.BP_EVENT_NODE_OWNS_BP_SEQUENCE_FLOW);

			foreach (var item in owned)
			{
				// Event definitions are added first, so they come before data objects in the
				// returned order.
				if (item is BPEventDefinition)
					result.Add(item);
			}

			var throwCatchEvent = false;
			var catchEvent = false;

			// For example, an END event keeps only INPUT data objects, an INTERMEDIATE_CATCHING
			// event keeps only OUTPUT ones, and START or BOUNDARY events keep every owned data
			// object.
			if (_eventType == K_BP_EVENT_TYPE.END || _eventType == K_BP_EVENT_TYPE.INTERMEDIATE_THROWING)
				throwCatchEvent = true;
			else if (_eventType == K_BP_EVENT_TYPE.INTERMEDIATE_CATCHING)
				catchEvent = true;

			foreach (var eventiter in owned)
			{
				if (eventiter is BPDataObject obj)
				{
					var dataType = (K_BP_DATA_OBJECT_TYPE)Cache.Instance.GetInt(obj, K_CW2.BP_DATA_OBJECT_TYPE);
					if (throwCatchEvent)
					{
						if (K_BP_DATA_OBJECT_TYPE.INPUT.Equals(dataType))
							result.Add(obj);
					}
					else if (catchEvent)
					{
						if (K_BP_DATA_OBJECT_TYPE.OUTPUT.Equals(dataType))
							result.Add(obj);
					}
					else
						result.Add(obj);
				}
			}

			// Incoming and outgoing links are not returned. They are appended directly as
			// reference children with sort levels 5 and 6, and this happens on every call.
			var incomings = Cache.Instance.GetList(ohElement, K_VW2.BP_SEQUENCE_FLOW_NODE_HAS_BP_INCOMING);
			foreach (var incoming in incomings)
			{
				var element = BPMNModelElementFactory.CreateReferenceElement(incoming, "incoming", 5);
				AppendChild(element);
			}
			var outgoings = Cache.Instance.GetList(ohElement, K_VW2.BP_SEQUENCE_FLOW_NODE_HAS_BP_OUTGOING);
			foreach (var outgoing in outgoings)
			{
				var element = BPMNModelElementFactory.CreateReferenceElement(outgoing, "outgoing", 6);
				AppendChild(element);
			}

			var definitions = Cache.Instance.GetList(ohElement, K_VW2.BP_EVENT_TRIGGERS_BP_EVENT_DEFINITION_RELATIONSHIP);
			foreach (var definition in definitions)
			{
				// Owned definitions were already returned above as full children. Only definitions
				// the event references without owning them become eventDefinitionRef entries, with
				// sort level 15.
				if (!owned.Contains(definition))
				{
					var element = BPMNModelElementFactory.CreateReferenceElement(definition, "eventDefinitionRef", 15);
					AppendChild(element);
				}
			}

			return result;
		}

		internal override List<ELElement> GetOwnedFlows()
		{
			var result = new List<ELElement>();
			if (MOh is BPEventNode ohElement)
			{
				// Only BPSequenceFlow items in the owned list count; definitions and data objects
				// under the same relationship are skipped.
				var list = Cache.Instance.GetList(ohElement, K_VW2.BP_EVENT_NODE_OWNS_BP_SEQUENCE_FLOW);
				foreach (var item in list)
				{
					if (item is BPSequenceFlow flow)
						result.Add(flow);
				}
			}
			return result;
		}

		internal override IEnumerable<ELElement> GetAdditionalElements()
		{
			var result = new List<ELElement>();
			if (!(MOh is BPEventNode ohElement)) return result;


			// For each triggering definition, the definition itself comes first. It is followed by
			// whichever of its message, signal, error, escalation and activity exist, so a missing
			// link adds nothing.
			var definitions = Cache.Instance.GetList(ohElement, K_VW2.BP_EVENT_TRIGGERS_BP_EVENT_DEFINITION_RELATIONSHIP);
			foreach (var definition in definitions)
			{
				result.Add(definition);
				var signal = Cache.Instance.Get(definition, K_VW2.BP_EVENT_DEFINITION_CALLS_SIGNAL);
				var activity = Cache.Instance.Get(definition, K_VW2.BP_EVENT_DEFINITION_HAS_BP_ACTIVITY);

				var message = Cache.Instance.Get(definition, K_VW2.BP_EVENT_DEFINITION_CALLS_BP_MESSAGE);

				var error = Cache.Instance.Get(definition, K_VW2.BP_EVENT_DEFINITION_CALLS_BP_ERROR);

				var escalation = Cache.Instance.Get(definition, K_VW2.BP_EVENT_DEFINITION_CALLS_BP_ESCALATION);

				if (message != null)
					result.Add(message);
				if (signal != null)
					result.Add(signal);
				if (error != null)
					result.Add(error);
				if (escalation != null)
					result.Add(escalation);
				if (activity != null)
					result.Add(activity);
			}

			// Extended properties and notes come after all the definition-related elements.
			var extendedProperties = Cache.Instance.GetList(ohElement, K_VW2.BP_EVENT_NODE_EXTENDED_PROPERTY_RELATIONSHIP);
			result.AddRange(extendedProperties);

			var notes = Cache.Instance.GetList(ohElement, K_VW2.BP_EVENT_NODE_OWNS_BP_NOTE);
			result.AddRange(notes);

			return result;
		}

		#endregion Protected Methods
	}
}
