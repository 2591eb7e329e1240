using System;
using System.Runtime.Serialization;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.impl;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration
{
    /// <summary>
    /// Data-contract filter that decides whether an element is dropped; each non-empty member adds
    /// one condition, and an element must meet all of them to be kept.
    /// </summary>
    [DataContract]
    public class ConfigType
    {
        /// Type name.<br />
        ///Wird verwendet, wenn ein Element anhand seines Basistyps untersucht werden soll. Es bestimmt somit, wie das Element im Metamodell heißen muss.
        [DataMember (Name = "type", IsRequired = false, EmitDefaultValue = false)]
        public string TypeName { get; set; }

        /// Stereotype name. <br />
        /// Wird verwendet, um zu untersuchen, welchen Namen ein verwendetes Stereotyp hat. Sollen nur bestimmte Stereotypen verwendet werden, gibt man diesen Namen mit an.
        [DataMember (Name = "stereotype", IsRequired = false, EmitDefaultValue = false)]
        public string StereotypeName { get; set; }

        /// Attributname.<br />
        /// Wird verwendet, um zu untersuchen, welchen Wert ein Attribut eines Elements hat.
        [DataMember (Name = "attribute", IsRequired = false, EmitDefaultValue = false)]
        public string Attribute { get; set; }

        /// StereotypeProperty name. <br />
        /// Wird verwendet, um einen bestimmten Wert einer bestimmten StereotypeProperty auszuwerten und entsprechend die Umwandlung durchzuführen.
        [DataMember (Name = "stereotypeProperty", IsRequired = false, EmitDefaultValue = false)]
        public string StereotypeProperty { get; set; }

        /// Text<br />
        /// Wird verwendet, um das Element eines bestimmten Textes auszuwerten und entsprechend die Umwandlung durchzuführen.
        [DataMember (Name = "text", IsRequired = false, EmitDefaultValue = false)]
        public string Text { get; set; }

        /// Zu prüfender Wert.<br />
        [DataMember (Name = "value", IsRequired = false, EmitDefaultValue = false)]
        public string Value { get; set; }


        /// <summary>
        /// Filter the Element with the Filter definition
        /// </summary>
        /// <param name="element"></param>
        /// <param name="factory"></param>
        /// <returns>False if it should be not filted</returns>
        public bool Filter (ELElement element, IFactory factory)
        {
            // Stereotype names are compared case-sensitively, so the configured name must match
            // exactly.
            if (!string.IsNullOrEmpty (StereotypeName))
            {
                MMStereotype stereo = factory.GetElement <MMStereotype> (element, K_VW2.MMStereotype);
                if (!string.Equals (Converter.Instance.GetStereotypeName (stereo), StereotypeName))
                {
                    return true;
                }
            }

            if (!string.IsNullOrEmpty (TypeName))
            {
                K_VOCL elementType;
                // The type name is parsed as a K_VOCL member ignoring case; the element is kept if
                // it is that type or derives from it.
                if (Enum.TryParse (TypeName, true, out elementType))
                {
                    if (!M2TypeHelper.GetTypeOf (elementType)
                                    .IsAssignableFrom (element.GetType ()))
                    {
                        return true;
                    }
                }
                else
                {
                    // A type name that is not a K_VOCL member rejects every element rather than
                    // being ignored.
                    return true;
                }
            }

            // The value is read from Attribute, else StereotypeProperty, else Text. If none of
            // these is set, the value stays empty, so any non-empty Value rejects the element.
            if (!string.IsNullOrEmpty (Value))
            {
                string value = string.Empty;
                if (!string.IsNullOrEmpty (Attribute))
                {
                    K_CW2 property = Converter.Instance.GetProperty (Attribute);
                    value = factory.GetPropertyString (element, property);
                }
                else if (!string.IsNullOrEmpty (StereotypeProperty))
                {
                    value = factory.GetStereotypePropertyString (element, StereotypeProperty);
                }
                else if (!string.IsNullOrEmpty (Text))
                {
                    value = factory.GetText (element, Text);
                }

                // This is an exact, case-sensitive comparison, and a null value never matches.
                if (!string.Equals (value, Value))
                {
                    return true;
                }
            }

            // True means the element is skipped; false means it passed every configured condition.
            return false;
        }
    }
}
