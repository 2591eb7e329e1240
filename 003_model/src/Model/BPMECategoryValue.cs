/*
 * Keeps the parsed XML properties of a category value and overrides no method of BPMNModelElement.
 */
using System.Collections.Generic;

using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;


namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMECategoryValue : BPMNModelElement
    {
        public BPMECategoryValue(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }
    }
}
