/*
 * Creates a global task from a BPMN global task element, or reuses an existing one. FindChild from
 * the reusable-element base is tried first, and any element it returns is passed back as is,
 * leaving _ohTask unset. Otherwise a common-kind global task is created, its global task type is
 * chosen from the XML element name, and it is then named.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEGlobalTask : BpmeReusableElement
    {
        private readonly string _identifier;
        private BPGlobalTask _ohTask;

        public BPMEGlobalTask(string identifier, List<XmlProperty> lProperties) : base(lProperties)
        {
            _identifier = identifier;
        }

        internal override ELElement CreateChild
            (BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // A reused task is returned without setting its type or its name.
            ELElement child = FindChild(bpmeFactory, ohContainer, typeof(BPGlobalTask));
            if (child != null)
            {
                return child;
            }
            MMCreateTemplate template = bpmeFactory.GetTemplate(typeof(BPGlobalTask),
                (int)K_BP_TASK_GENERATION_TYPE.BP_TASK_GENERATION_TYPE_COMMON, 
                Profilename, Stereotypename);

            _ohTask = BPGlobalTaskHelper.Create(ohContainer.Context, template, ohContainer);
            // Creation may give null, in which case null is returned without setting the type or
            // the name.
            if (_ohTask != null)
            {
                // For example, "globalUserTask" maps to the USER type, while "globalTask" or any
                // other unlisted name gets UNKNOWN.
                switch (_identifier)
                {
                    case "globalScriptTask":
                        _ohTask.GlobalTaskType = K_BP_GLOBAL_TASK_TYPE.BP_GLOBAL_TASK_TYPE_SCRIPT;
                        break;
                    case "globalBusinessRuleTask":
                        _ohTask.GlobalTaskType = K_BP_GLOBAL_TASK_TYPE.BP_GLOBAL_TASK_TYPE_DECISION;
                        break;
                    case "globalUserTask":
                        _ohTask.GlobalTaskType = K_BP_GLOBAL_TASK_TYPE.BP_GLOBAL_TASK_TYPE_USER;
                        break;
                    case "globalManualTask":
                        _ohTask.GlobalTaskType = K_BP_GLOBAL_TASK_TYPE.BP_GLOBAL_TASK_TYPE_MANUAL;
                        break;
                    default:
                        _ohTask.GlobalTaskType = K_BP_GLOBAL_TASK_TYPE.BP_GLOBAL_TASK_TYPE_UNKNOWN;
                        break;
                }
                SetName(_ohTask, bpmeFactory);
            }

            return _ohTask;
        }
    }
}
