/*
 * Resolves an operation's in message, out message or error reference. CreateChild only keeps the
 * containing operation and SetText stores the referenced id. CreateFlow then looks the id up
 * through the factory and writes the result to the property chosen by the XML element name. For
 * errorRef, unresolved or wrongly typed references produce warnings, and an unknown element name
 * is also reported as a warning.
 */
using System;
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEInOutMessageRef : BPMNModelElement
    {
        internal string MessageOrError;
        private readonly string _identifier;
        private BPOperation _ohOperation;

        public BPMEInOutMessageRef(string identifier, List<XmlProperty> lProperties) : base(lProperties)
        {
            _identifier = identifier;
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // This is null when the container is not a BPOperation.
            _ohOperation = ohContainer as BPOperation;

            return null;
        }

        internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            if (string.IsNullOrEmpty(MessageOrError))
                return null;

            if (_identifier.Equals("inMessageRef"))
            {
                // A reference that does not resolve to a BPMessage sets the property to null and
                // logs no warning.
                _ohOperation.InMessageRef = bpmeFactory.LookupRef(MessageOrError) as BPMessage;
            }
            else if (_identifier.Equals("outMessageRef"))
            {
                _ohOperation.OutMessageRef = bpmeFactory.LookupRef(MessageOrError) as BPMessage;
            }
            else if (_identifier.Equals("errorRef"))
            {
                var error = bpmeFactory.LookupRef(MessageOrError);
                if (error is BPError bpError)
                {
                    // Each errorRef replaces the whole error list with a single entry, so the last
                    // one processed is the one that stays.
                    var lOhErrors = new List<BPError> {bpError};
                    _ohOperation.ErrorRef = lOhErrors;
                }
                else if (error == null)
                {
                    // item not found
                    bpmeFactory.LogWarning(ohContainer as ADClientAble, string.Format(NlsBPMNImport.BPMNReferenceNotFound, MessageOrError));
                }
                else
                {
                    // item found, but of wrong type
                    bpmeFactory.LogWarning(ohContainer as ADClientAble,
                        string.Format(NlsBPMNImport.BPMNReferenceOfWrongType, MessageOrError, typeof(BPError)));
                }
            }
            else
            {
                // This warning names the unknown element name itself rather than the referenced
                // id.
                bpmeFactory.LogWarning(ohContainer as ADClientAble, string.Format(NlsBPMNImport.BPMNReferenceNotFound, _identifier));
            }
            return null;
        }

        internal override void SetText(string txt)
        {
            MessageOrError = txt;
        }
    }
}
