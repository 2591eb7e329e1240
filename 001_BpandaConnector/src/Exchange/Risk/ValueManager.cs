/*
 * Holds a fixed table of allowed string values for each parameter id and hands out a copy of one
 * set on request. The private constructor fills the table once, and a single lazily created
 * instance shares it, so every caller reads the same data. An id with no entry yields an empty
 * list, never null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Exchange.Risk
{
    class ValueManager
    {
        /// <summary>
        /// Lazy&lt;T&gt; builds the instance on first access and, in its default mode, builds it
        /// only once even when several threads ask at the same time.
        /// </summary>
        public static ValueManager Instance => LAZY.Value;
        private static readonly Lazy<ValueManager> LAZY = new Lazy<ValueManager>(() => new ValueManager());

        /// <summary>
        /// Maps a parameter id to its allowed values; the shown code never changes the sets after
        /// construction.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> _dictValue = new Dictionary<string, HashSet<string>>();

        private ValueManager()
        {
            _dictValue["controlFrequency"] = new HashSet<string>
            {
                "EVENT_BASED",
                "PERMANENT",
                "DAILY",
                "WEEKLY",
                "MONTHLY",
                "QUARTERLY",
                "ANNUALLY",
                "OPEN"
            };
            _dictValue["controlEvalFrequency"] = new HashSet<string>
            {
                "MONTHLY",
                "QUARTERLY",
                "SEMIANNUALLY",
                "ANNUALLY",
                "BIENNIALLY"
            };
            _dictValue["controlMechanism"] = new HashSet<string>
            {
                "PRE",
                "POST",
                "OPEN"
            };
            _dictValue["controlMode"] = new HashSet<string>
            {
                "MANUAL",
                "AUTOMATIC",
                "SEMIAUTOMATIC",
                "OPEN"
            };
            _dictValue["riskCategory"] = new HashSet<string>
            {
                "OPERATIONAL",
                "FINANCIAL",
                "IT",
                "PRIVACY",
                "COMPLIANCE",
                "SAFETY",
                "OTHER",
                "UNSPECIFIED"
            };
        }

        /// <summary>
        /// gets a <see cref="List{T}"/> of <see cref="string"/> valid in the 'bpanda' import format by given <paramref name="id"/>
        /// </summary>
        /// <param name="id">the <see cref="string"/> parameter id to get a valid value list for</param>
        /// <returns><see cref="List{T}"/> of <see cref="string"/> values</returns>
        public List<string> GetValues(string id)
        {
            // ToList returns a new list, so a caller can change it without touching the table. A
            // null id makes ContainsKey throw.
            if (_dictValue.ContainsKey(id))
                return _dictValue[id].ToList();
            return new List<string>();
        }
    }
}
