/*
 * Maps a BPMN data input or data output element onto a BPDataObject, choosing what to do from the
 * kind of container it is imported into. In a process, subprocess or task it creates a data object
 * of the matching input or output kind and applies name and isCollection. In a subprocess it first
 * reuses an existing object with the same name and kind. Inside a task or an event it also records
 * the element's name and identifier in the owning BPMETask's or BPMEEvent's input or output list.
 * SetElemProperties runs later and attaches the item definition that itemSubjectRef names.
 */
using System;
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.srv;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    class BPMEDataInputOutput : BPMNModelElement
    {
        internal BPDataObject OhDataObject { get; private set; }
        /// <summary>
        /// Element name this object was built for, compared against the BPMNSchema names. In the
        /// creation paths any value other than the data input name produces an output object, while
        /// the task and event list registration only reacts to the exact input or output names.
        /// </summary>
        private readonly string _identifier;

        // Constructor
        public BPMEDataInputOutput(string identifier, List<XmlProperty> lProperties) : base(lProperties)
        {
            this._identifier = identifier;
            LProperties = lProperties;
        }

        // Methods

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // The container checks below are separate if statements, not else-if, so each one that
            // matches runs in turn against the same OhDataObject.
            BPProcess ohFlowProcess = ohContainer as BPProcess;
            if (ohFlowProcess != null)
            {
                bool tmpIsCollection = false;
                // LookupBooleanAttribute reports whether the attribute exists and writes its value
                // into tmpIsCollection. IsCollection is therefore only overwritten when
                // isCollection is present; otherwise the template's default stays.
                bool isCollection = LookupBooleanAttribute("isCollection", ref tmpIsCollection);
                if (_identifier.Equals(BPMNSchema.BPMNDataInput.Name))
                {
                    // The template is picked by object type, data object kind, profile and
                    // stereotype, so a stereotyped import can yield a specialised template.
                    MMCreateTemplate ohTemplate = bpmeFactory.GetTemplate(typeof(BPDataObject), (int)K_BP_DATA_OBJECT_TYPE.DATA_INPUT, Profilename, Stereotypename);
                    try
                    {
                        OhDataObject = BPDataObjectHelper.Create(ohFlowProcess.Context, ohTemplate, ohFlowProcess);
                    }
                    catch (SrvErrorException err)
                    {
                        // On a server error the problem is logged against the process and null is
                        // returned, so no model element is produced for this BPMN element.
                        bpmeFactory.LogError(ohFlowProcess, string.Format(NlsBPMNImport.BPMNCreateChildFailed, err.Message));
                        return null;
                    }
                    // The kind is set explicitly in case the template yields a different kind, so
                    // an imported dataInput always ends up as DATA_INPUT.
                    if (OhDataObject.DataObjectType != K_BP_DATA_OBJECT_TYPE.DATA_INPUT)
                    {
                        OhDataObject.DataObjectType = K_BP_DATA_OBJECT_TYPE.DATA_INPUT;
                    }
                    if (isCollection)
                    {
                        OhDataObject.IsCollection = tmpIsCollection;
                    }
                    SetName(OhDataObject, bpmeFactory);
                }
                else
                {
                    MMCreateTemplate ohTemplate = bpmeFactory.GetTemplate(typeof(BPDataObject), (int)K_BP_DATA_OBJECT_TYPE.DATA_OUTPUT, Profilename, Stereotypename);
                    try
                    {
                        OhDataObject = BPDataObjectHelper.Create(ohFlowProcess.Context, ohTemplate, ohFlowProcess);
                    }
                    catch (SrvErrorException err)
                    {
                        bpmeFactory.LogError(ohFlowProcess, string.Format(NlsBPMNImport.BPMNCreateChildFailed, err.Message));
                        return null;
                    }
                    if (OhDataObject.DataObjectType != K_BP_DATA_OBJECT_TYPE.DATA_OUTPUT)
                    {
                        OhDataObject.DataObjectType = K_BP_DATA_OBJECT_TYPE.DATA_OUTPUT;
                    }
                    if (isCollection)
                    {
                        OhDataObject.IsCollection = tmpIsCollection;
                    }
                    SetName(OhDataObject, bpmeFactory);
                }
            }
            // In a subprocess an existing data object is reused before anything new is created.
            BPSubProcess ohSubProcess = ohContainer as BPSubProcess;
            if (ohSubProcess != null)
            {
                // Reuse an existing data object with the same name and a matching type
                foreach (BPDataObject ohObject in ohSubProcess.GetDataObject())
                {
                    if (ohObject.Name != null)
                    {
                        // Objects without a name are skipped, and the name is compared exactly
                        // with the name attribute. The loop does not break, so if several objects
                        // match, the last one wins. All four kinds are checked here, so dataObject
                        // and dataStore identifiers can also reuse objects even though the
                        // creation paths only make inputs or outputs.
                        if (ohObject.Name.Equals(LookupAttribute("name")))
                        {
                            if (ohObject.DataObjectType == K_BP_DATA_OBJECT_TYPE.DATA_INPUT && _identifier.Equals(BPMNSchema.BPMNDataInput.Name))
                            {
                                OhDataObject = ohObject;
                            }
                            if (ohObject.DataObjectType == K_BP_DATA_OBJECT_TYPE.DATA_OUTPUT && _identifier.Equals(BPMNSchema.BPMNDataOutput.Name))
                            {
                                OhDataObject = ohObject;
                            }
                            if (ohObject.DataObjectType == K_BP_DATA_OBJECT_TYPE.DATA_OBJECT && _identifier.Equals(BPMNSchema.BPMNDataObject.Name))
                            {
                                OhDataObject = ohObject;
                            }
                            if (ohObject.DataObjectType == K_BP_DATA_OBJECT_TYPE.DATA_STORE && _identifier.Equals(BPMNSchema.BPMNDataStore.Name))
                            {
                                OhDataObject = ohObject;
                            }
                        }
                    }
                }
                // Creation only happens when the search found nothing. It mirrors the process
                // branch but logs against the subprocess.
                if (OhDataObject == null)
                {
                    bool tmpIsCollection = false;
                    bool isCollection = LookupBooleanAttribute("isCollection", ref tmpIsCollection);
                    if (_identifier.Equals(BPMNSchema.BPMNDataInput.Name))
                    {
                        MMCreateTemplate ohTemplate = bpmeFactory.GetTemplate(typeof(BPDataObject), (int)K_BP_DATA_OBJECT_TYPE.DATA_INPUT, Profilename, Stereotypename);
                        try
                        {
                            OhDataObject = BPDataObjectHelper.Create(ohSubProcess.Context, ohTemplate, ohSubProcess);
                        }
                        catch (SrvErrorException err)
                        {
                            bpmeFactory.LogError(ohSubProcess, string.Format(NlsBPMNImport.BPMNCreateChildFailed, err.Message));
                            return null;
                        }
                        if (OhDataObject.DataObjectType != K_BP_DATA_OBJECT_TYPE.DATA_INPUT)
                        {
                            OhDataObject.DataObjectType = K_BP_DATA_OBJECT_TYPE.DATA_INPUT;
                        }
                        if (isCollection)
                        {
                            OhDataObject.IsCollection = tmpIsCollection;
                        }
                        SetName(OhDataObject, bpmeFactory);
                    }
                    else
                    {
                        MMCreateTemplate ohTemplate = bpmeFactory.GetTemplate(typeof(BPDataObject), (int)K_BP_DATA_OBJECT_TYPE.DATA_OUTPUT, Profilename, Stereotypename);
                        try
                        {
                            OhDataObject = BPDataObjectHelper.Create(ohSubProcess.Context, ohTemplate, ohSubProcess);
                        }
                        catch (SrvErrorException err)
                        {
                            bpmeFactory.LogError(ohSubProcess, string.Format(NlsBPMNImport.BPMNCreateChildFailed, err.Message));
                            return null;
                        }
                        if (OhDataObject.DataObjectType != K_BP_DATA_OBJECT_TYPE.DATA_OUTPUT)
                        {
                            OhDataObject.DataObjectType = K_BP_DATA_OBJECT_TYPE.DATA_OUTPUT;
                        }
                        if (isCollection)
                        {
                            OhDataObject.IsCollection = tmpIsCollection;
                        }
                        SetName(OhDataObject, bpmeFactory);
                    }
                }
            }
            // Unlike the other branches, a failed creation in a task is only logged and does not
            // return. The null checks below skip the property updates, and the element is still
            // registered in the task's lists.
            BPTaskNode ohTask = ohContainer as BPTaskNode;
            if (ohTask != null)
            {
                bool tmpIsCollection = false;
                bool isCollection = LookupBooleanAttribute("isCollection", ref tmpIsCollection);
                if (_identifier.Equals(BPMNSchema.BPMNDataInput.Name))
                {
                    MMCreateTemplate ohTemplate = bpmeFactory.GetTemplate(typeof(BPDataObject), (int)K_BP_DATA_OBJECT_TYPE.DATA_INPUT, Profilename, Stereotypename);
                    try
                    {
                        OhDataObject = BPDataObjectHelper.Create(ohTask.Context, ohTemplate, ohTask);
                    }
                    catch (SrvErrorException err)
                    {
                        bpmeFactory.LogError(ohTask, string.Format(NlsBPMNImport.BPMNCreateChildFailed, err.Message));
                    }
                    if (OhDataObject != null)
                    {
                        if (OhDataObject.DataObjectType != K_BP_DATA_OBJECT_TYPE.DATA_INPUT)
                        {
                            OhDataObject.DataObjectType = K_BP_DATA_OBJECT_TYPE.DATA_INPUT;
                        }
                        if (isCollection)
                        {
                            OhDataObject.IsCollection = tmpIsCollection;
                        }
                        SetName(OhDataObject, bpmeFactory);
                        // Name is written directly after SetName so the object carries this
                        // element's plain Name.
                        OhDataObject.Name = Name;
                        // Combines the new object's UUID and the BPMN id. For example, UUID "u1"
                        // and Identifier "in_1" give "u1|in_1".
                        OhDataObject.BusinessIdentifier = OhDataObject.UUID + "|" + Identifier;
                    }
                }
                else
                {
                    MMCreateTemplate ohTemplate = bpmeFactory.GetTemplate(typeof(BPDataObject), (int)K_BP_DATA_OBJECT_TYPE.DATA_OUTPUT, Profilename, Stereotypename);
                    try
                    {
                        OhDataObject = BPDataObjectHelper.Create(ohTask.Context, ohTemplate, ohTask);
                    }
                    catch (SrvErrorException err)
                    {
                        // This message adds the template name and the task's meta name and display
                        // name to the server error.
                        bpmeFactory.LogError(ohTask, string.Format(NlsBPMNImport.BPMNCreateChildFailed, ohTemplate.DisplayName + "\n\t" + ohTask.MetaName + " '" + ohTask.DisplayName + "'\n\t" + err.Message));
                    }
                    if (OhDataObject != null)
                    {
                        if (OhDataObject.DataObjectType != K_BP_DATA_OBJECT_TYPE.DATA_OUTPUT)
                        {
                            OhDataObject.DataObjectType = K_BP_DATA_OBJECT_TYPE.DATA_OUTPUT;
                        }
                        if (isCollection)
                        {
                            OhDataObject.IsCollection = tmpIsCollection;
                        }
                        SetName(OhDataObject, bpmeFactory);
                        OhDataObject.Name = Name;
                        OhDataObject.BusinessIdentifier = OhDataObject.UUID + "|" + Identifier;
                    }
                }
                // The import element that owns the task is looked up so that the input or output
                // can be wired to it by name and id.
                BPMETask bpmeTask = bpmeFactory.LookupElement(ohTask) as BPMETask;
                if (bpmeTask != null)
                {
                    // Only the exact dataInput and dataOutput names are registered; any other
                    // identifier leaves both lists untouched.
                    if (_identifier.Equals(BPMNSchema.BPMNDataInput.Name))
                    {
                        bpmeTask.ListInput.Add(new Tuple<string, string>(Name, Identifier));
                    }
                    else
                    {
                        if (_identifier.Equals(BPMNSchema.BPMNDataOutput.Name))
                        {
                            bpmeTask.ListOutput.Add(new Tuple<string, string>(Name, Identifier));
                        }
                    }
                }
            }
            // Events get no data object of their own. Only the (Name, Identifier) pair is recorded
            // on the BPMEEvent.
            BPEventNode ohEvent = ohContainer as BPEventNode;
            if (ohEvent != null)
            {
                BPMEEvent bpmeEvent = bpmeFactory.LookupElement(ohEvent) as BPMEEvent;
                if (bpmeEvent != null)
                {
                    if (_identifier.Equals(BPMNSchema.BPMNDataInput.Name))
                    {
                        bpmeEvent.ListInput.Add(new Tuple<string, string>(Name, Identifier));
                    }
                    else
                    {
                        if (_identifier.Equals(BPMNSchema.BPMNDataOutput.Name))
                        {
                            bpmeEvent.ListOutput.Add(new Tuple<string, string>(Name, Identifier));
                        }
                    }
                }
            }
            // For an event container this returns whatever OhDataObject already holds, which is
            // null unless an earlier call set it.
            return OhDataObject;
        }

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
            if (OhDataObject != null)
            {
                // The itemSubjectRef id is resolved to a model element. The "as" cast leaves
                // ItemSubjectRef null if the target is missing or is not a BPItemDefinition.
                OhDataObject.ItemSubjectRef = bpmeFactory.LookupRef(LookupAttribute("itemSubjectRef")) as BPItemDefinition;
            }
            SetName(OhDataObject, bpmeFactory);
        }

        public override string ToString()
        {
            // Returns the element name, such as the data input or output name, rather than the
            // BPMN id.
            return _identifier;
        }
    }
}
