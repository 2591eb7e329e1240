/*
 * Builds a message flow between two nodes from an imported BPMN element. The constructor keeps the
 * BPMN sourceRef and targetRef ids. CreateFlow resolves both ends, redirects boundary events and
 * processes to a more suitable node, and creates the flow only when the two ends belong to
 * different participants. SetElemProperties runs later on the flow it created. It links the flow
 * to the message named by messageRef, or else to a message found or created by the flow's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
	internal class BPMEMessageFlow : BPMNModelElement
	{
		/// <summary>
		/// Ids from the BPMN sourceRef and targetRef attributes; they stay null when the attribute
		/// is absent.
		/// </summary>
		private readonly string _srcRef;
		private readonly string _trgRef;
		/// <summary>
		/// Set by CreateFlow and read by SetElemProperties; it is null whenever the ends could not
		/// be resolved or validated.
		/// </summary>
		private BPMessageFlow _ohMessageFlow = null;

		public BPMEMessageFlow(List<XmlProperty> lProperties) : base(lProperties)
		{
			this.LProperties = lProperties;
			// Only attributes in the BPMN namespace count; if a name repeats, the last value wins.
			foreach (var prop in lProperties)
			{
				if(prop.NamespaceUri.Equals(Namespace.BPMN.URI))
					if (prop.Name.Equals("sourceRef"))
					{
						_srcRef = prop.Value;
					}
					else if (prop.Name.Equals("targetRef"))
					{
						_trgRef = prop.Value;
					}
			}
		}

		internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
		{
			var tplMessageFlow = bpmeFactory.GetTemplate(typeof(BPMessageFlow), 0, Profilename, Stereotypename);

			ELElement trgNode = null;
			ELElement srcNode = null;
			if (!string.IsNullOrEmpty(_srcRef))
			{
				// Each end is resolved from its id and then possibly replaced by CheckNode, for
				// example a boundary event by its activity.
				srcNode = bpmeFactory.LookupRef(_srcRef);
				srcNode = CheckNode(bpmeFactory, srcNode);
			}
			if (!string.IsNullOrEmpty(_trgRef))
			{
				trgNode = bpmeFactory.LookupRef(_trgRef);
				trgNode = CheckNode(bpmeFactory, trgNode);
			}

			_ohMessageFlow = null;
			// The source must be a container because the helper creates the flow with the source
			// as its owner; a missing end leaves the result null.
			if (!(srcNode is ELContainerAble bpsrcNode) || trgNode == null) return _ohMessageFlow;
			if (!CheckNodes(bpmeFactory, bpsrcNode, trgNode)) return _ohMessageFlow;
			_ohMessageFlow = BPMessageFlowHelper.Create(bpsrcNode.Context, tplMessageFlow, bpsrcNode, trgNode);
			// Null when the source is not a BPMessageSequenceFlowNode.
			_ohMessageFlow.SourceInSequenceFlow = bpsrcNode as BPMessageSequenceFlowNode;
			SetName(_ohMessageFlow, bpmeFactory);
			bpmeFactory.SetText(_ohMessageFlow, LText, Description);

			return _ohMessageFlow;
		}

		internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
		{
			base.SetElemProperties(bpmeFactory);
			// An explicit messageRef takes precedence; an unresolvable id only logs a warning and
			// leaves the flow without a message.
			var msgId = LookupAttribute("messageRef");
			if (_ohMessageFlow != null && !string.IsNullOrEmpty(msgId))
			{
				var message = bpmeFactory.LookupRef(msgId) as BPMessage;
				if (message != null) _ohMessageFlow.Message = message;
				else bpmeFactory.LogWarning(_ohMessageFlow, string.Format(NlsBPMNImport.BPMNErrCannotResolveReference, msgId));
			}
			else
			{
				// This branch is also reached when messageRef is set but no flow was created, and
				// then it returns here.
				if (_ohMessageFlow == null || string.IsNullOrEmpty(Name)) return;
				var owner = _ohMessageFlow.Owner;
				// Climbs at most two ELContAsgnAble levels, so a flow owned by A, itself owned by
				// B, searches below B's owner.
				if (owner is ELContAsgnAble contAsgn) owner = contAsgn.Owner;
				if (owner is ELContAsgnAble contAsgn2) owner = contAsgn2.Owner;
				if (owner == null) return;

				// Reusing a message with the same name lets several flows with equal names share
				// one BPMessage instead of duplicates.
				var msg = owner.GetOwnedElementTransitiveDown<BPMessage>().Find(x => Equals(x.Name, Name));
				if (msg == null)
				{
					var tplMessage = bpmeFactory.GetTemplate(typeof(BPMessage), 0, Profilename, Stereotypename);
					msg = BPMessageHelper.Create(_ohMessageFlow.Context, tplMessage, owner);
					try
					{
						// If renaming fails, only a warning is logged and the new message keeps
						// its default name.
						msg.SetUniqueName(Name);
					}
					catch (Exception ex)
					{
						bpmeFactory.LogWarning(msg, string.Format(NlsBPMNImport.BPMNRenameFailed, msg.MetaName, msg.DisplayName, Name, ex.Message));
					}
					AddNewElement(msg);
				}
				_ohMessageFlow.Message = msg;
			}
		}

		/// <summary>
		/// Returns the node a message flow should really attach to. A boundary event on an activity
		/// yields the activity, and a process yields its first participant. A process without
		/// participants stays as is, but a warning is logged.
		/// </summary>
		private ELElement CheckNode(BPMNImportModelElementFactory bpmeFactory, ELElement node)
		{
			var container = node;
			var prefix = "";
			var infix = "";

			if (container is BPEventNode eventNode && eventNode.ActivityNode != null)
			{
				container = ((BPEventNode) container).ActivityNode;
				prefix = NlsBPMNImport.BPMNMessageFlowBoundaryEvent;
				infix = NlsBPMNImport.BPMNMessageFlowInstead;
			}

			if (container is BPProcess bpProcess)
			{
				if (!bpProcess.Participant.Any())
				{
					prefix = NlsBPMNImport.BPMNMessageFlowNoParticipant;
					infix = "";
				}
				else
				{
					container = bpProcess.Participant[0];

					// A prefix already set by the boundary-event case is kept, so the warning
					// describes the original event.
					if (string.IsNullOrEmpty(prefix)) prefix = NlsBPMNImport.BPMNMessageFlowProcess;
					infix = NlsBPMNImport.BPMNMessageFlowInstead;
				}
			}

			// Logs only when a redirect happened or a participant was missing, so the warning
			// names both the original node and its replacement.
			if (!string.IsNullOrEmpty(prefix + infix) && node != null && container != null)
			{
				bpmeFactory.LogWarning(_ohMessageFlow,
					string.Format(prefix, node.MetaName, node.DisplayName) + " " +
					string.Format(infix, node.MetaName, node.DisplayName, container.MetaName, container.DisplayName));
			}

			return container;
		}

		/// <summary>
		/// Finds the participant on each side and returns true only when they differ, since a
		/// message flow must connect two distinct participants.
		/// </summary>
		private bool CheckNodes(BPMNImportModelElementFactory bpmeFactory, ELElement source, ELElement target)
		{
			var srcParticipant = source as BPParticipant;
			if (srcParticipant == null)
			{
				var fe = source as BPFlowElement;
				// A flow element falls back to the first participant of its top-level process.
				if (fe is { } flowElement && flowElement.TopFlowElementContainer is BPProcess process &&
				    process.Participant.Any())
					srcParticipant = process.Participant[0];
			}

			if (srcParticipant == null)
			{
				bpmeFactory.LogWarning(_ohMessageFlow,
					string.Format(NlsBPMNImport.BPMNMessageFlowParticipant, source.MetaName, source.DisplayName,
						target.MetaName, target.DisplayName));
				return false;
			}

			var trgParticipant = target as BPParticipant;
			if (trgParticipant == null)
			{
				var fe = target as BPFlowElement;
				if (fe is { } flowElement && flowElement.TopFlowElementContainer is BPProcess process)
				{
					// When the target lies in the source's own process, the same participant is
					// chosen, and the check below then rejects the flow.
					if (process.Participant.Contains(srcParticipant))
					{
						trgParticipant = srcParticipant;
					}
					else if (process.Participant.Any())
					{
						trgParticipant = process.Participant[0];
					}
					else
					{
						// A process with no participant gets one, created beside the source
						// participant and named after the process.
						var tplComp = bpmeFactory.GetTemplate(typeof(BPParticipant), 0, null, null);
						trgParticipant = BPParticipantHelper.Create(target.Context, tplComp, srcParticipant.Owner);
						trgParticipant.Process = process;
						trgParticipant.Name = process.Name;
					}
				}
			}

			if (trgParticipant == null || srcParticipant.Equals(trgParticipant))
			{
				bpmeFactory.LogWarning(_ohMessageFlow,
					string.Format(NlsBPMNImport.BPMNMessageFlowParticipant, source.MetaName, source.DisplayName,
						target.MetaName, target.DisplayName));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Compares with string.Equals, so a null id returns true when either reference was absent.
		/// </summary>
		public bool IsSourceOrTarget(string id)
		{
			if (string.Equals(id, _srcRef)) return true;
			if (string.Equals(id, _trgRef)) return true;
			return false;
		}
	}
}
