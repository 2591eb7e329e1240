using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gcdia;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Extensions;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Bpanda.Model
{
    class Reference : ProcessMapModelElement
    {
        public Reference(ELElement ohElem, ProcessMapModelElement parent) : base(ohElem, parent) { }

        /// <summary>
        /// The factory uses this constructor when it has only a data string and no element, so url
        /// holds that string. The two-argument constructor leaves url empty.
        /// </summary>
        public Reference(ELElement ohElem, ProcessMapModelElement parent, string Url) : base(ohElem, parent)
        {
            url = Url;
        }

        internal override string ElementTag => Schema.Reference.Name;

        public override int SortLevel => Schema.Reference.SortLevel;

        /// <summary>
        /// Overrides the base step with an empty body, so a reference element gets no names or
        /// descriptions written.
        /// </summary>
        protected override void AddNamesAndDescriptions(XmlDocument document, XmlElement elemSelf)
        {
            
        }

        /// <summary>
        /// Stays empty unless the three-argument constructor set it, so in that case an empty
        /// string reaches CheckAndAdjustUrl.
        /// </summary>
        private string url = string.Empty;

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf, List<IProcessMapExtension>? lExtensions)
        {
            base.AddAttributes(document, elemSelf, lExtensions);

            //Process or ProcessMap references
            if (MOh is GCDia)
            {
                elemSelf.SetAttribute("type", "PROCESSMAP");
            }
            else if (MOh is BPProcess)
            {
                elemSelf.SetAttribute("type", "PROCESS");
            }
            else
            {
                //URL references
                if(string.IsNullOrEmpty(GetId()))
                {
                    elemSelf.SetAttribute("url", CheckAndAdjustUrl(url));
                }
                elemSelf.SetAttribute("type", "OTHER");
            }
        }

        private string CheckAndAdjustUrl(string url)
        {
            try
            {
                new Util.ExtUri(url); //expects http
            }
            catch
            {
                string httpsUrl;
                try
                {
                    httpsUrl = "https://" + url;
                    new Util.ExtUri(httpsUrl); //expects http
                }
                catch
                {
                    // Both forms were rejected, so the raw value is returned as it is instead of
                    // throwing.
                    return url;
                }

                return httpsUrl;
            }

            return url;
        }
    }
}
