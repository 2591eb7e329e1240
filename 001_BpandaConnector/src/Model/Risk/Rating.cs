/*
 * Rating of one event: two integer values that are always emitted, plus two optional date strings.
 * The exporter converts the dates to year-month-day text, or leaves them null so they are left
 * out.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk
{
    [DataContract]
    class Rating
    {
        [DataMember(Name = "incidenceRate", IsRequired = true, EmitDefaultValue = true)]
        public int IncidentRate { get; set; }

        [DataMember(Name = "factor", IsRequired = true, EmitDefaultValue = true)]
        public int Factor { get; set; }

        [DataMember(Name = "ratedAt", IsRequired = false, EmitDefaultValue = false)]
        public string RatedAt { get; set; }

        [DataMember(Name = "rateNext", IsRequired = false, EmitDefaultValue = false)]
        public string RateNext { get; set; }

        public Rating()
        {
        }
    }
}
