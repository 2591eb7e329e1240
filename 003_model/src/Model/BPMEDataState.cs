/*
 * Applies a BPMN dataState to the data object of its parent import element. If the object has an
 * item definition and either reuses state or the model uses global state, each comma-separated
 * state name is linked as an in-state. Existing possible states of the item definition are linked
 * by name. Missing ones are created as BSRegularState under the item definition, together with a
 * state machine diagram if none exists yet. In all other cases the raw name is stored as the
 * object's DataStateDefinition text.
 */
using System;
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2bs;
using SOLNONEX.Innovator.API.icw2bsdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    class BPMEDataState : BPMNModelElement
    {
        // Constructor
        public BPMEDataState(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }
        // Methods
        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
            // The data object comes from whichever of the four parent kinds the Parent actually
            // is. The state is ignored if there is no such parent or it has no object yet.
            BPMEDataObject bpmeDataObject = Parent as BPMEDataObject;
            BPMEDataInputOutput bpmeDio = Parent as BPMEDataInputOutput;
            BPMEDataStoreReference bpmeDsr = Parent as BPMEDataStoreReference;
            BPMEDataObjectReference bpmeDor = Parent as BPMEDataObjectReference;
            BPDataObject ohDataObject = null;
            if (bpmeDataObject != null) { ohDataObject = bpmeDataObject.OhDataObject; }
            if (bpmeDio != null) { ohDataObject = bpmeDio.OhDataObject; }
            if (bpmeDsr != null) { ohDataObject = bpmeDsr.OhDataObject; }
            if (bpmeDor != null) { ohDataObject = bpmeDor.OhDataObject; }
            if (ohDataObject == null)
            {
                return;
            }
            // An empty or missing state name changes nothing, not even IsStateReused.
            if (string.IsNullOrEmpty(Name))
            {
                return;
            }
            if (ohDataObject.ItemSubjectRef != null)
            {
                // Either the object already reuses state or the model forces global state. In both
                // cases reuse is switched on.
                if (ohDataObject.IsStateReused || bpmeFactory.Model.UseGlobalState)
                {
                    ohDataObject.IsStateReused = true;
                    // States used are potentials so adding states are done on item def not parameter.
                    BPItemDefinition ohItemAware = ohDataObject.ItemSubjectRef;
                    List<BSState> itemDefPotentialState = ohItemAware.GetPossibleState<BSState>();
                    BSDia ohSMDia = null;
                    // Only the first diagram of the item definition is used as the state machine
                    // diagram.
                    List<BSDia> lDia = ohItemAware?.GetBSDia();
                    if (lDia != null && lDia.Count > 0)
                    {
                        ohSMDia = lDia[0];
                    }
                    char splitChar = ',';
                    // "open,closed" yields "open" and "closed". Spaces are not trimmed, so "open,
                    // closed" looks for " closed".
                    string[] splittedName = Name.Split(splitChar);
                    foreach (string split in splittedName)
                    {
                        // first check if the state is already a potential state and just add
                        bool found = false;
                        foreach (BSState ohState in itemDefPotentialState)
                        {
                            // Names must match exactly. The first matching possible state is
                            // appended to the object's in-states.
                            if (ohState.Name.Equals(split))
                            {
                                List<BSState> inStates = ohDataObject.GetInState<BSState>();
                                inStates.Add(ohState);
                                ohDataObject.SetInState(inStates);
                                found = true;
                                break;
                            }
                        }
                        // If the state has not been found create it and add it
                        if (!found)
                        {
                            // A missing state is created under the item definition, so it becomes
                            // a possible state of the business object, and is then added to the
                            // in-states.
                            MMCreateTemplate ohStateTemplate = bpmeFactory.GetTemplate(typeof(BSRegularState), 0, Profilename, Stereotypename);
                            BSRegularState ohState = (BSRegularState)BSRegularStateHelper.Create(ohItemAware.Context, ohStateTemplate, ohItemAware);
                            ohState.Name = split;
                            List<BSState> inStates = ohDataObject.GetInState<BSState>();
                            inStates.Add(ohState);
                            ohDataObject.SetInState(inStates);
                            // The diagram is created at most once per call, because ohSMDia keeps
                            // it for the following names. No diagram is made if there is no
                            // template.
                            if (ohSMDia == null)
                            {
                                MMCreateTemplate ohDiaTemplate = bpmeFactory.GetTemplate(typeof(BSDia), 0, Profilename, Stereotypename);
                                if (ohDiaTemplate != null)
                                {
                                    ohSMDia = BSDiaHelper.Create(ohItemAware.Context, ohDiaTemplate, ohItemAware.Owner);
                                    AddNewElement(ohSMDia);
                                    ohSMDia.Name = ohItemAware.Name;
                                    List<ADClientAble> diaObjs = new List<ADClientAble> { ohItemAware };
                                    // The item definition is placed on the new diagram as a state
                                    // machine node.
                                    ohSMDia.AddDiaNodes(typeof(BPItemDefinition), typeof(BSDiaStateMachineNode), diaObjs, new Point(0, 0), new Point(0, 0), new Point(0, 0));
                                }
                            }
                        }
                    }
                    return;
                }
            }
            // Without an item definition, or without reuse or global state, the state is kept only
            // as text on the data object.
            ohDataObject.IsStateReused = false;
            ohDataObject.DataStateDefinition = Name;
        }
    }
}
