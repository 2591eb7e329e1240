/*
 * Imports an attachment. The constructor wraps the given stream into an ARG_File named after the
 * element and stamped with the current local time, and CreateChild adds that file as an attachment
 * of the container.
 */
using System;
using System.Collections.Generic;
using System.IO;

using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;


namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEAttachment : BPMNModelElement
    {
        private readonly ARG_File _argFile;

        public BPMEAttachment(IEnumerable<XmlProperty> lProperties, MemoryStream memoryStream) : base(lProperties)
        {
            // Name comes from the base constructor, which runs before this line.
            _argFile = new ARG_File(memoryStream, Name, DateTime.Now);
        }

        /// <summary>
        /// Attachment 요소를 생성한다
        /// </summary>
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            return MEAttachmentHelper.Create(ohContainer.Context, ohContainer as MMAttachmentAble, _argFile);
        }
    }
}
