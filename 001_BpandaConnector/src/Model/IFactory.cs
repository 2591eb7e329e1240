/*
 * Declares the reads the connector makes on model elements: property strings, views, single view
 * elements, stereotype properties, texts and locales. The extension methods below fill in default
 * arguments. They pass null for the reference element and the locale name, and 0 for the view
 * kind. The parameterless GetElement overload also supplies the stereotype view index, so
 * implementations must accept these defaults.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    /// <summary>
    ///     Reads properties, views, stereotype properties and texts of elements
    ///     (<see cref="ElementFactory"/>, batched by <see cref="ElementCachedFactory"/>).
    /// </summary>
    public interface IFactory
    {
        /// <summary>
        /// ohRef and localeName may both be null; the short form below passes null for each.
        /// </summary>
        string GetPropertyString(ELElement elElement, K_CW2 cw2, ELElement ohRef, string localeName);

        List<ELElement> GetView(ELElement elElement, K_VW2 vw2, int kind);

        T GetElement<T>(ELElement elElement, K_VW2 vw2, int kind);

        string GetStereotypePropertyString(ELElement elElement, string nameStereotypeProperty, string localeName);

        string GetText(ELElement elElement, string nameText, string localeName);

        IEnumerable<MM2Locale> GetLocales();

        MM2Locale GetLocale();

        string GetLocaleName();
    }

    /// <summary>
    ///     Short forms of the <see cref="IFactory"/> calls (no reference element, model locale, kind 0).
    /// </summary>
    public static class FactoryExtensions
    {
        public static string GetPropertyString(this IFactory factory, ELElement elElement, K_CW2 cw2)
        {
            return factory.GetPropertyString(elElement, cw2, null, null);
        }

        public static List<ELElement> GetView(this IFactory factory, ELElement elElement, K_VW2 vw2)
        {
            return factory.GetView(elElement, vw2, 0);
        }

        public static T GetElement<T>(this IFactory factory, ELElement elElement, K_VW2 vw2)
        {
            return factory.GetElement<T>(elElement, vw2, 0);
        }

        /// <summary>
        ///     The stereotype of the element.
        /// </summary>
        public static T GetElement<T>(this IFactory factory, ELElement elElement)
        {
            // This is the three-argument GetElement with K_VW2.IDX_STEREOTYPE as the view and kind
            // 0, so T must fit what that view holds.
            return factory.GetElement<T>(elElement, K_VW2.IDX_STEREOTYPE, 0);
        }

        public static string GetStereotypePropertyString(this IFactory factory, ELElement elElement, string nameStereotypeProperty)
        {
            return factory.GetStereotypePropertyString(elElement, nameStereotypeProperty, null);
        }

        public static string GetText(this IFactory factory, ELElement elElement, string nameText)
        {
            // The null locale name leaves the choice of locale to the implementation.
            return factory.GetText(elElement, nameText, null);
        }
    }
}
