/*
 * Turns a parsed BPMN process element into a BPProcess in the target model and ties it into the
 * rest of the import. CreateChild builds the process from a template and maps processType and
 * isExecutable to a process type. It then names the process and attaches it to OhParticipant. When
 * the model is used as a called process, CreateChild also scans the task nodes of the owning model
 * and binds tasks whose stored extension XML names this element's Identifier as calledElement.
 * SetElemProperties runs afterwards to order children and to take a name from Participant, and
 * SetNode collects per-id property maps in DictNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.therefore;
using SOLNONEX.Innovator.API.therefore.icw2model.datamodel;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
	internal class BPMEProcess : BPMNModelElement
	{
		/// <summary>
		/// Compared case-insensitively with each extended setting's text to pick the setting whose
		/// value holds the call XML.
		/// </summary>
		private const string TEXT = "BPMN extension";
		/// <summary>
		/// Set by CreateChild, and SetElemProperties and SetName(factory) both use it, so
		/// CreateChild has to run before either of them.
		/// </summary>
		private BPProcess _ohProcess;
		public BPParticipant OhParticipant;
		public BPMEParticipant Participant;
		public bool IsOnlyPlaceholder;

		public override int SortLevel
		{
			get { return 7; }
		}

		/// <summary>
		/// Keyed by the id or bpmnid property; each value maps property names to values and is
		/// filled by SetNode.
		/// </summary>
		public Dictionary<string, Dictionary<string, string>> DictNode { get; }

		public BPMEProcess(List<XmlProperty> lProperties) : base(lProperties)
		{
			DictNode = new Dictionary<string, Dictionary<string, string>>();

			LProperties = lProperties;
		}

		internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
		{
			// With fewer than two properties the placeholder flag is reset to false; otherwise it
			// keeps whatever value callers gave it.
			if (LProperties.Count < 2)
			{
				IsOnlyPlaceholder = false;
			}

			MMCreateTemplate ohTemplate = bpmeFactory.GetTemplate(typeof(BPProcess), 0, Profilename, Stereotypename);

			try
			{
				_ohProcess = BPProcessHelper.Create(ohContainer.Context, ohTemplate, ohContainer);
			}
			catch (Exception exce)
			{
				// Creation errors are wrapped in BPMNImportException, with the original kept as
				// the inner exception.
				throw new BPMNImportException(string.Format(NlsBPMNImport.BPMNCreateChildFailed, exce.Message), true, exce);
			}

			bool isExecutable = false;
			// Private with isExecutable true gives Executable, and Private otherwise gives
			// PrivateAbstract. Public gives PublicGlobal, and any other value gives Undefined.
			switch (LookupAttribute("processType"))
			{
				case "Private":
					if (LookupBooleanAttribute("isExecutable", ref isExecutable))
						_ohProcess.ProcessType = (isExecutable ? K_BP_PROCESS_TYPE.Executable : K_BP_PROCESS_TYPE.PrivateAbstract);
					else
						_ohProcess.ProcessType = K_BP_PROCESS_TYPE.PrivateAbstract;
					break;
				case "Public":
					_ohProcess.ProcessType = K_BP_PROCESS_TYPE.PublicGlobal;
					break;
				default:
					_ohProcess.ProcessType = K_BP_PROCESS_TYPE.Undefined;
					break;
			}

			SetName(_ohProcess, bpmeFactory);

			bpmeFactory.LogInfo(_ohProcess, string.Format(NlsBPMNImport.BPMNProcessCreated, _ohProcess.DisplayName));

			if (OhParticipant != null)
				OhParticipant.Process = _ohProcess;

			// The called-process binding below runs only when the model is flagged
			// UseAsCalledProcess.
			if (!bpmeFactory.Model.UseAsCalledProcess)
				return _ohProcess;

			// The first MEModel among the transitive owners bounds the task search; without one
			// the process is returned unbound.
			var editModel = ((ELContAsgnAble)_ohProcess).GetOwnerTransitive<MEModel>().FirstOrDefault();

			if (editModel == null)
				return _ohProcess;

			var allTasksInModel = ((ELContainerAble)editModel).GetOwnedElementTransitiveDown<BPTaskNode>();

			// Three properties are queued per task and then fetched together by one Fill call
			// before any of them is read.
			allTasksInModel.ForEach(task => Cache.Instance.Add(task, K_CW2.Taskrequest_Deadline_Remains_During_Suspension));
			allTasksInModel.ForEach(task => Cache.Instance.Add(task, K_VW2.ExtendedConfigurationProperties));
			allTasksInModel.ForEach(task => Cache.Instance.Add(task, K_VW2.Extendedproperties_Extendedsetting_Valueexpression));

			Cache.Instance.Fill();

			foreach (var task in allTasksInModel)
			{
				// Only tasks whose deadline-during-suspension value equals 1 and that have no
				// extended configuration properties are considered.
				if (!Cache.Instance.GetInt(task, K_CW2.Taskrequest_Deadline_Remains_During_Suspension).Equals(1) ||
					Cache.Instance.GetList(task, K_VW2.ExtendedConfigurationProperties).Any())
					continue;
				var cwExtSettings = Cache.Instance.GetList(task, K_VW2.Extendedproperties_Extendedsetting_Valueexpression);

				if (!cwExtSettings.Any())
					continue;

				// In a second batch, the text and value of each extended setting are queued and
				// then filled again.
				cwExtSettings.ForEach(text => Cache.Instance.Add(text, K_CW2.Text_Text));
				cwExtSettings.ForEach(text => Cache.Instance.Add(text, K_CW2.Extendedsetting_Value));

				Cache.Instance.Fill();

				foreach (var cwExtSetting in cwExtSettings)
				{
					var text = Cache.Instance.Get(cwExtSetting, K_CW2.Text_Text);

					if (!string.Equals(TEXT, text, StringComparison.CurrentCultureIgnoreCase))
						continue;
					var bla = Cache.Instance.Get(cwExtSetting, K_CW2.Extendedsetting_Value);

					var doc = new XmlDocument();
					// LoadXml throws on text that is not well-formed XML, and nothing here catches
					// that exception.
					doc.LoadXml(bla);

					// A root whose calledElement equals this Identifier binds the task; any other
					// value skips the setting.
					var activityId = doc.DocumentElement?.GetAttribute("calledElement");

					if (!string.Equals(Identifier, activityId))
						continue;
					try
					{
						// The loop stops at the first matching setting either way; if the
						// assignment throws, a warning is logged instead.
						task.CallAbleProcessElement = _ohProcess;
						break;
					}
					catch (Exception)
					{
						bpmeFactory.LogWarning(task, string.Format(NlsBPMNImport.BPMNCannotCallProcess, task.DisplayName, _ohProcess.DisplayName));
						break;
					}
				}
			}

			return _ohProcess;
		}

		internal override void UpdateLayout(BPMNImportModelElementFactory bpmeFactory)
		{
			// Layout is delegated to each child; a null child list leaves nothing to do.
			if (LChildren == null)
				return;

			foreach (var bpmn in LChildren)
				bpmn.UpdateLayout(bpmeFactory);
		}

		internal void SetNode(IEnumerable<XmlProperty> properties)
		{
			var id = "";

			// Materialized once so the id search and the grouping below do not enumerate the
			// source twice.
			var enumerable = properties is XmlProperty[] ? (XmlProperty[])properties : properties.ToArray();

			foreach (var properti in enumerable)
			{
				// The first property named bpmnid or id supplies the key; if there is none, the
				// key stays empty.
				if (properti.Name.Equals("bpmnid") || properti.Name.Equals("id"))
				{
					id = properti.Value;
					break;
				}
			}

			// For duplicate property names the first value is kept, and a call with an id already
			// present in DictNode is ignored.
			var dictProperties = enumerable.GroupBy(property => property.Name).ToDictionary(group => group.Key, group => group.First().Value);

			if (!DictNode.ContainsKey(id))
				DictNode.Add(id, dictProperties);
		}

		internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
		{
			base.SetElemProperties(bpmeFactory);

			var lSortedBpmns = new List<ELElement>();

			foreach (var bpmn in LChildren)
			{
				var ohTemp = bpmeFactory.LookupRef(bpmn.Identifier);
				// Only children whose created element is container-assignable and whose SortLevel
				// is 11 are ordered, in LChildren order.
				if (ohTemp is ELContAsgnAble && bpmn.SortLevel == 11)
				{
					lSortedBpmns.Add(ohTemp);
				}
			}
			if (lSortedBpmns.Any())
			{
				try
				{
					_ohProcess.SortContents(lSortedBpmns);
				}
				catch (SrvErrorException)
				{
					// After a failed sort, the list is narrowed to elements the process directly
					// owns (subtypes excluded) and the sort is retried once. A second failure only
					// logs a warning.
					var listContent = _ohProcess.GetOwnedElement<ELContAsgnAble>(K_CONTASGN.ExcludeSubtypes);
					lSortedBpmns = lSortedBpmns.Where(x => listContent.Contains(x)).ToList();

					try
					{
						_ohProcess.SortContents(lSortedBpmns);
					}
					catch (SrvErrorException)
					{
						bpmeFactory.LogWarning(_ohProcess, string.Format(NlsBPMNImport.BPMNCannotSortContent, _ohProcess.DisplayName));
					}
				}
			}

			// The participant's name is used only when a participant is linked and this process
			// has no name of its own.
			if (Participant == null || !string.IsNullOrEmpty(Name))
				return;

			Name = Participant.Name;

			SetName(_ohProcess, bpmeFactory);
		}

		internal void SetName(BPMNImportModelElementFactory bpmeFactory)
		{
			SetName(_ohProcess, bpmeFactory);
		}
	}
}
