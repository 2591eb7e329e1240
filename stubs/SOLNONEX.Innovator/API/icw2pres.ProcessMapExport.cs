// Stand-in for the host's diagrams as the process-map export (004) reads them: concepts, processes, collaborations,
// and the model elements that a diagram's nodes show.
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;

namespace SOLNONEX.Innovator.API.icw2pres
{
    public partial interface PRPresContext : PRPresElement
    {
        /// <summary>The model elements (K_VW2.AD_CLIENTS) of the nodes that this diagram owns, directly or deeper.</summary>
        List<T> GetModelElementOfTransitiveOwnedPresentationElement<T>() where T : ELElement
        {
            var result = new List<T>();
            var todo = new Queue<ELElement>(this.GetView(K_VW2.OWNEDELEMENT));
            while (todo.Count > 0)
            {
                var pres = todo.Dequeue();
                result.AddRange(pres.GetView(K_VW2.AD_CLIENTS).OfType<T>().Where(x => !result.Contains(x)));
                pres.GetView(K_VW2.OWNEDELEMENT).ForEach(todo.Enqueue);
            }
            return result;
        }
    }
}

namespace SOLNONEX.Innovator.API.icw2gcdia
{
    public partial interface GCDia : icw2pres.PRPresContext, MMTextAble, MMStereotypeAble, MMLabelAble, icw2bc.BCBaseElement
    {
    }
}

namespace SOLNONEX.Innovator.API.icw2bpdia
{
    public partial interface BPDia : icw2pres.PRPresContext, MMCommentContainerAble
    {
    }
}

namespace SOLNONEX.Innovator.API.icw2gc
{
    public partial interface GCConcept : MMStereotypeAble, MMTextAble, MMLabelAble, MMCommentContainerAble, icw2bc.BCBaseElement
    {
        /// <summary>The value of the stereotype property of the given name.</summary>
        string GetPropStringValue(object language, string propertyName) =>
            GetStereotypePropertyNameValue().FirstOrDefault(x => x.StrName == propertyName)?.StrValue;
    }
}

namespace SOLNONEX.Innovator.API.icw2bp
{
    public partial interface BPCollaboration : MMCommentContainerAble
    {
        List<BPParticipant> GetParticipant() => this.GetView(K_VW2.OWNEDELEMENT).OfType<BPParticipant>().ToList();
    }

    public partial interface BPProcess : MMCommentContainerAble
    {
    }

    public partial interface BPParticipant
    {
        BPProcess Process { get => this.GetView(K_VW2.REFERENCEDPROCESS).OfType<BPProcess>().FirstOrDefault(); set => this.SetView(K_VW2.REFERENCEDPROCESS, new ELElement[] { value }); }
    }
}
