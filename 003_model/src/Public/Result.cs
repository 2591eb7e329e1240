/*
 * Collects the outcome of an import: the elements created and modified, string triples for
 * deletions, and messages grouped by kind. Add appends another result's entries onto this one's
 * lists, so partial results can be merged into one total.
 */
using System;
using System.Collections.Generic;

using SOLNONEX.Innovator.API.icw2elem;


namespace SOLNONEX.Innovator.Plugins.BPMNImport.Public
{
    public class Result
    {
        public List<ELElement> ListCreated { get; set; }

        public List<ELElement> ListModified { get; set; }

        public List<Tuple<string, string, string>> ListDeleted { get; set; }

        public List<string> ListException { get; set; }

        public List<string> ListInfo { get; set; }

        public List<string> ListWarning { get; set; }

        public List<string> ListError { get; set; }

        public Result()
        {
            // Every list starts empty, so callers can append to it without a null check.
            ListCreated = new List<ELElement>();
            ListModified = new List<ELElement>();
            ListDeleted = new List<Tuple<string, string, string>>();
            ListException = new List<string>();
            ListInfo = new List<string>();
            ListWarning = new List<string>();
            ListError = new List<string>();
        }

        /// <summary>
        /// Copies entries, not lists, so later changes to other do not reach this result. Each list
        /// of other must be non-null, because AddRange throws on null.
        /// </summary>
        public void Add(Result other)
        {
            ListCreated.AddRange(other.ListCreated);
            ListModified.AddRange(other.ListModified);
            ListDeleted.AddRange(other.ListDeleted);
            ListException.AddRange(other.ListException);
            ListInfo.AddRange(other.ListInfo);
            ListWarning.AddRange(other.ListWarning);
            ListError.AddRange(other.ListError);
        }
    }
}
