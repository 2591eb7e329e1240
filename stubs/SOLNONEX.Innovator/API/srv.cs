// Stand-in for the host's server context and model: an in-memory model that holds its elements and its model root.
using System;
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv.excellence;

namespace SOLNONEX.Innovator.API.srv
{
    public partial class SrvContext
    {
        /// <summary>Every element of the model, in the order of creation.</summary>
        public List<ELElement> Elements { get; } = new List<ELElement>();

        /// <summary>The id of the element created last; ids are not given again after a delete.</summary>
        internal int LastId;

        /// <summary>Creates an element of the given type with its owner (the host's create helpers end here).</summary>
        public T CreateElement<T>(ELElement owner) where T : ELElement => ElementBase.Create<T>(this, owner);
    }

    public partial class Model : SrvContext
    {
        public ExcellenceModel AsExcellenceModel => this as ExcellenceModel;
    }

    public partial class SrvErrorException : Exception
    {
        public SrvErrorException(string message) : base(message)
        {
        }
    }
}

namespace SOLNONEX.Innovator.API.srv.excellence
{
    public partial class ExcellenceModel : Model
    {
        public ExcellenceModel()
        {
            ModelRoot = CreateElement<ADXModel>(null);
            ModelRoot.ModelLocaleCode = K_LOCALE.en_US; // a model always has a language
        }

        public ADModel ModelRoot { get; }
    }
}

namespace SOLNONEX.Innovator.API.icw2meta
{
    public partial interface ADXModel : ADModel
    {
        /// <summary>The licensed Innovator components. Licence check: the stand-in answers 0, always.</summary>
        long InnovatorComponentMask => 0;
    }
}
