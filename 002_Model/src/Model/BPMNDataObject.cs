/*
 * Exports a BPMN data object. Its variant is read once in the constructor from the Cache and
 * selects both the tag (dataObjectReference, dataInput, dataOutput or dataObject) and the sort
 * level. AddAttributes adds isCollection and itemSubjectRef, and AddElement may add a dataState.
 * GetChildren offers the first top item-aware element when it is a BSState, and
 * GetAdditionalElements offers the item subject so it is exported too. Setting IOSpecification
 * changes placement: FindParent then returns false and IsTopLevel is false; otherwise the object
 * attaches to its owner's wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bs;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNDataObject : BPMNFlowElement
    {
        /// <summary>
        /// Assigned from outside but readable only inside this class, where it decides parenting
        /// and top-level status.
        /// </summary>
        public BPMNIOSpecification IOSpecification { private get; set; }

        /// <summary>
        /// Concrete is kept as the default for wrappers of anything other than BPDataObject.
        /// </summary>
        private readonly K_BP_DATA_OBJECT_TYPE _dataObjectType = K_BP_DATA_OBJECT_TYPE.K_BP_DO_CONCRETE;

        public BPMNDataObject(ELElement ohElem) : base(ohElem)
        {
            if (ohElem is BPDataObject)
            {
                _dataObjectType = (K_BP_DATA_OBJECT_TYPE)Cache.Instance.GetInt(ohElem, K_CW2.K_CW2_BP_DO_TYPE);
            }
        }

        internal override string ElementTag
        {
            get
            {
                switch (_dataObjectType)
                {
                    case K_BP_DATA_OBJECT_TYPE.K_BP_DO_CONCRETE:
                        return "dataObjectReference";
                    case K_BP_DATA_OBJECT_TYPE.K_BP_DO_INPUT:
                        return "dataInput";
                    case K_BP_DATA_OBJECT_TYPE.K_BP_DO_OUTPUT:
                        return "dataOutput";
                    case K_BP_DATA_OBJECT_TYPE.K_BP_DO_ABSTRACT:
                        return "dataObject";
                    default:
                        // A type outside the four known values throws instead of producing a tag;
                        // SortLevel below does the same.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected override int SortLevel
        {
            get
            {
                switch (_dataObjectType)
                {
                    case K_BP_DATA_OBJECT_TYPE.K_BP_DO_CONCRETE:
                        // Concrete and abstract share level 4, while input and output get 10 and
                        // 11.
                        return 4;
                    case K_BP_DATA_OBJECT_TYPE.K_BP_DO_INPUT:
                        return 10;
                    case K_BP_DATA_OBJECT_TYPE.K_BP_DO_OUTPUT:
                        return 11;
                    case K_BP_DATA_OBJECT_TYPE.K_BP_DO_ABSTRACT:
                        return 4;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            base.AddAttributes(document, elemSelf);
            var mDataObject = MOh as BPDataObject;
            if (mDataObject == null)
            {
                return;
            }

            // isCollection is written only as "true"; when the flag is off, the attribute is
            // omitted.
            if (Cache.Instance.Is(mDataObject, K_CW2.K_CW2_USE_COLLECTIONS))
            {
                elemSelf.SetAttribute("isCollection", true.ToString().ToLower());
            }

            // The item subject is the element on the K_VW2_OWNER_ARTIFACT relation, the same one
            // GetAdditionalElements returns; it is written as its unique id.
            var itemAwareElementItemSubjectRef = Cache.Instance.Get(mDataObject, K_VW2.K_VW2_OWNER_ARTIFACT);
            if (itemAwareElementItemSubjectRef != null)
            {
                elemSelf.SetAttribute("itemSubjectRef",
                    Cache.Instance.GetUniqueId(itemAwareElementItemSubjectRef));
            }
        }

        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            base.AddElement(document, elemSelf);
            var mDataObject = MOh as BPDataObject;
            if (mDataObject == null)
            {
                return;
            }

            // A dataState is added only when there are no top item-aware elements, the object is
            // not hidden, and an initial object state name exists. When item-aware elements exist,
            // GetChildren returns the first one as a child instead.
            if (Cache.Instance.GetList(mDataObject, K_VW2.K_VW2_TOP_ITEM_AWARE_ELEMENTS).Count == 0 &&
                !Cache.Instance.Is(mDataObject, K_CW2.K_CW2_HIDDEN) &&
                !string.IsNullOrEmpty(mDataObject.GetSInfoByVAttr(K_VATTR.K_VATTR_BP_ELM_INITOBJSTATE_NAME)))
            {
                var dataState = document.CreateElement(Namespace.BPMN.Prefix, "dataState", Namespace.BPMN.URI);
                GetAttribute(dataState, K_VATTR.K_VATTR_BP_ELM_INITOBJSTATE_NAME);
                elemSelf.AppendChild(dataState);
            }
        }

        internal override IEnumerable<ELElement> GetChildren()
        {
            var list = new List<ELElement>();
            if (!(MOh is BPDataObject))
            {
                return list;
            }

            var mDataObject = MOh as BPDataObject;
            var children = Cache.Instance.GetList(mDataObject, K_VW2.K_VW2_TOP_ITEM_AWARE_ELEMENTS);
            mDataObject.GetSInfoByVAttr(K_VATTR.K_VATTR_BP_ELM_INITOBJSTATE_NAME);
            mDataObject.GetInState<BSState>();
            if (children.Count <= 0)
            {
                return list;
            }

            // Only the first item-aware element is considered, and only if it is a BSState; any
            // other type gives an empty list.
            var dataState = children[0] as BSState;
            if (dataState != null)
            {
                list.Add(dataState);
            }

            return list;
        }

        internal override IEnumerable<ELElement> GetAdditionalElements()
        {
            var list = new List<ELElement>();
            if (!(MOh is BPDataObject))
            {
                return list;
            }

            var mref = MOh as BPDataObject;
            var itemSubjectRef = Cache.Instance.Get(mref, K_VW2.K_VW2_OWNER_ARTIFACT);
            if (itemSubjectRef != null)
            {
                list.Add(itemSubjectRef);
            }

            return list;
        }

        internal override bool FindParent()
        {
            if (!base.FindParent())
            {
                return false;
            }

            // A data object belonging to an I/O specification is not attached here, and the method
            // reports false.
            if (IOSpecification != null)
            {
                return false;
            }

            var mDataObject = MOh as BPDataObject;
            if (mDataObject != null)
            {
                // Otherwise the object is appended to the wrapper of its K_VW2_OWNER element.
                BPMNModelElementFactory.FindElement(Cache.Instance.Get(mDataObject, K_VW2.K_VW2_OWNER)).AppendChild(this);
            }

            return true;
        }

        /// <summary>
        /// Example: with no parent and no I/O specification, the object is top level; having either
        /// one makes it not top level.
        /// </summary>
        internal override bool IsTopLevel() => Parent == null && IOSpecification == null;
    }
}
