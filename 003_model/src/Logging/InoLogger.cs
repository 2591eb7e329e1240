/*
 * Collects info, warning and error messages grouped under a heading taken from the context
 * element, plus a set of exceptions, and turns them into sorted text blocks. Each log call trims
 * the message, stores it at most once under its heading and records the non-null context in
 * MessageElements. LogInfo and LogException also queue output to the UI dispatcher at once, while
 * warnings and errors appear only when Print or GetMessages is called. Clear resets all of this
 * state, including the filename tracking that SetCurrentFilename uses to flag that more than one
 * file was set.
 */
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.Windows.StandardDialog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Logging
{
    /// <summary>
    /// Dient den Methodenparameter, die eine Vaterfunktion von sich geben kann. 
    /// Wenn die Vaterfunktion eine uebergebene Methode aufruft, wird der Logger 
    /// von dieser Vaterfunktion auch uebergeben
    /// </summary>
    public sealed class InoLogger : IInoApiLogger
    {
        /// <summary>
        /// Standard-Konstruktor
        /// </summary>
        public InoLogger()
        {
            // Each dictionary maps a heading to its distinct messages; the empty string is the
            // heading for messages logged without a context element.
            this.Warnings = new Dictionary<string, HashSet<string>>();
            this.Errors = new Dictionary<string, HashSet<string>>();
            this.Infos = new Dictionary<string, HashSet<string>>();
            this.Exceptions = new HashSet<Exception>();

            (this as IInoApiLogger).MessageElements = new ElementSet();
            (this as IInoApiLogger).AddedElements = new ElementSet();
        }
        #region Attributes
        /// <summary>
        /// Keys are "MetaName DisplayName" of the context, or "" when none was given; values hold
        /// trimmed texts, each at most once.
        /// </summary>
        private Dictionary<string, HashSet<string>> Errors { get; }
        private Dictionary<string, HashSet<string>> Warnings { get; }
        private Dictionary<string, HashSet<string>> Infos { get; }
        /// <summary>
        /// Exception does not override equality, so this set treats only the identical instance as
        /// a duplicate; two exceptions with equal messages are both kept.
        /// </summary>
        private HashSet<Exception> Exceptions { get; }
        #endregion

        #region Properties

        /// <summary>
        /// Liste mit Warningnachrichten
        /// </summary>
        List<string> IInoApiLogger.GetWarnings()
        {
            // Returns one formatted block per heading, not one entry per message; see
            // GetMessages(Dictionary) below for the layout.
            return GetMessages(this.Warnings);
        }

        /// <summary>
        /// Liste mit Errornachrichten
        /// </summary>
        List<string> IInoApiLogger.GetErrors()
        {
            return GetMessages(this.Errors);
        }

        /// <summary>
        /// Liste mit Infonachrichten
        /// </summary>
        List<string> IInoApiLogger.GetInfos()
        {
            return GetMessages(this.Infos);
        }

        /// <summary>
        /// Liste von Exceptions
        /// </summary>
        List<Exception> IInoApiLogger.GetExceptions()
        {
            // Enumeration order of a HashSet is unspecified, so callers should not rely on the
            // order of this list.
            return this.Exceptions.ToList();
        }
        #endregion

        /// <summary>
        /// Löscht alle Fehler-, Warnungs- und Informationsnachrichten und die Elementlisten.
        /// </summary>
        void IInoApiLogger.Clear()
        {
            this.Errors.Clear();
            this.Warnings.Clear();
            this.Infos.Clear();
            this.Exceptions.Clear();
            (this as IInoApiLogger).MessageElements.Clear();
            (this as IInoApiLogger).AddedElements.Clear();
            // Resetting the filename as well means the next SetCurrentFilename call is again
            // treated as the first file.
            this.Filename = string.Empty;
            this.IsMultipleFile = false;
        }

        /// <summary>
        /// Gibt die ganzen Infos, Warnings und Errors im Logger
        /// in der Ausgabe aus
        /// </summary>
        void IInoApiLogger.Print(object cmd)
        {
            //Auflistung der Infomeldungen
            foreach ((string error, HashSet<string> messages) in this.Infos.OrderBy(x => x.Key))
            {
                // A context-free group gets no heading line, so its block starts directly with the
                // first message.
                string errorHead = string.IsNullOrEmpty(error) ? "" : error + Environment.NewLine;

                // Messages are sorted and each ends with a newline; heading "Task X" with {"b",
                // "a"} yields "Task X\na\nb\n".
                string lastMessage = messages.OrderBy(x => x).Aggregate(errorHead, (current, message) => current + message + Environment.NewLine);

                // The output is queued at ApplicationIdle without waiting; if Ino.Window is null,
                // nothing is shown. lastMessage is declared inside the loop, so each queued
                // delegate keeps its own block.
                Ino.Window?.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                    new SendOrPostCallback(
                        delegate
                        {
                            Request.SendShowTextInfoRequest(NlsBPMNImport.BPMNLoggerInfo, lastMessage, true, false);
                        }),
                     null);
            }

            //Auflistung der Warningnachrichten
            foreach ((string warning, HashSet<string> messages) in this.Warnings.OrderBy(x => x.Key))
            {
                // Same formatting as the info blocks, one output request per warning heading.
                string warningHead = string.IsNullOrEmpty(warning) ? "" : warning + Environment.NewLine;

                string lastMessage = messages.OrderBy(x => x).Aggregate(warningHead, (current, message) => current + message + Environment.NewLine);

                Ino.Window?.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                    new SendOrPostCallback(
                        delegate
                        {
                            Request.SendShowTextInfoRequest(NlsBPMNImport.BPMNLoggerWarning, lastMessage, true, false);
                        }),
                     null);
            }

            //Auflistung der Errormeldungen
            foreach ((string error, HashSet<string> messages) in this.Errors.OrderBy(x => x.Key))
            {
                // Errors are queued last, after infos and warnings, so at equal priority they are
                // shown in that order.
                string errorHead = string.IsNullOrEmpty(error) ? "" : error + Environment.NewLine;

                string lastMessage = messages.OrderBy(x => x).Aggregate(errorHead, (current, message) => current + message + Environment.NewLine);

                Ino.Window?.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                    new SendOrPostCallback(
                        delegate
                        {
                            // Schreibt den Text in die Outputconsole
                            Request.SendShowTextInfoRequest(NlsBPMNImport.BPMNLoggerError, lastMessage, true, false);
                        }),
                     null);
            }
        }

        /// <summary>
        /// Schreibt die ganzen Errors, Warnings und Infos in der Logger
        /// in ein StringBuilder 
        /// </summary>
        string IInoApiLogger.GetMessages()
        {
            // Builds one string with the categories in the order errors, warnings, infos, which is
            // the reverse of the order Print uses.
            StringBuilder builder = new StringBuilder();

            // The category title is written even when that category has no entries, so the result
            // always contains all three titles.
            builder.AppendLine(NlsBPMNImport.BPMNLoggerError);

            foreach ((string error, HashSet<string> messages) in this.Errors.OrderBy(x => x.Key))
            {
                string errorHead = string.IsNullOrEmpty(error) ? "" : error + Environment.NewLine;

                string lastMessage = messages.OrderBy(x => x).Aggregate(errorHead, (current, message) => current + message + Environment.NewLine);

                // AppendLine adds a further newline after the block's trailing one, which leaves
                // an empty line between blocks.
                builder.AppendLine(lastMessage);
            }

            builder.AppendLine(NlsBPMNImport.BPMNLoggerWarning);
            //Auflistung der Warningnachrichten
            foreach ((string warning, HashSet<string> messages) in this.Warnings.OrderBy(x => x.Key))
            {
                string warningHead = string.IsNullOrEmpty(warning) ? "" : warning + Environment.NewLine;

                string lastMessage = messages.OrderBy(x => x).Aggregate(warningHead, (current, message) => current + message + Environment.NewLine);

                builder.AppendLine(lastMessage);
            }


            // Info blocks follow the info title and make up the end of the returned text.
            builder.AppendLine(NlsBPMNImport.BPMNLoggerInfo);
            //Auflistung der Informationsnachrichten
            foreach ((string info, HashSet<string> messages) in this.Infos.OrderBy(x => x.Key))
            {
                string infoHead = string.IsNullOrEmpty(info) ? "" : info + Environment.NewLine;

                string lastMessage = messages.OrderBy(x => x).Aggregate(infoHead, (current, message) => current + message + Environment.NewLine);

                builder.AppendLine(lastMessage);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Liste mit den den ElementSets von Nachrichten.
        /// </summary>
        ElementSet IInoApiLogger.MessageElements { get; set; }

        /// <summary>
        /// Liste mit den den ElementSets die Hinzugefügt wurden
        /// </summary>
        ElementSet IInoApiLogger.AddedElements { get; set; }

        /// <summary>
        /// Schreibt eine Informationsnachricht in den Logger
        /// </summary>
        /// <param name="ohContext">Meldungskontext</param>
        /// <param name="message">Nachricht</param>
        void IInoApiLogger.LogInfo(ADClientAble ohContext, string message)
        {
            // Each context element is recorded once, so MessageElements lists every element that
            // has at least one logged message.
            if (ohContext != null && !(this as IInoApiLogger).MessageElements.Contains(ohContext))
            {
                (this as IInoApiLogger).MessageElements.Add(ohContext);
            }

            // Trimming happens before the duplicate check, so " text " and "text" count as the
            // same message; a null message throws here.
            message = message.Trim();

            string messageHead = "";

            if (ohContext != null)
            {
                // Two different elements with the same meta name and display name share one
                // heading and one message set.
                messageHead = ohContext.MetaName + " " + ohContext.DisplayName;
            }

            // The set for a heading is created on its first message, so headings without messages
            // never appear in the output.
            if (!this.Infos.ContainsKey(messageHead))
            {
                this.Infos.Add(messageHead, new HashSet<string>());
            }

            // A repeated message under the same heading is stored only once.
            if (!this.Infos[messageHead].Contains(message))
            {
                this.Infos[messageHead].Add(message);
            }

            // Unlike warnings and errors, an info is also sent to the output right away; the
            // trimmed message is what the delegate shows.
            Ino.Window?.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                new SendOrPostCallback(
                    delegate
                    {
                        Request.SendShowTextInfoRequest(NlsBPMNImport.BPMNLoggerInfo, message, true, true);
                    }),
                 null);
        }

        /// <summary>
        /// Schreibt eine Warnungsnachricht in den Logger
        /// </summary>
        /// <param name="ohContext">Meldungskontext</param>
        /// <param name="message">Nachricht</param>
        void IInoApiLogger.LogWarning(ADClientAble ohContext, string message)
        {
            if (ohContext != null && !(this as IInoApiLogger).MessageElements.Contains(ohContext))
            {
                (this as IInoApiLogger).MessageElements.Add(ohContext);
            }

            // Same trimming and grouping as LogInfo, but nothing is queued to the UI here.
            message = message.Trim();

            string messageHead = "";

            if (ohContext != null)
            {
                messageHead = ohContext.MetaName + " " + ohContext.DisplayName;
            }

            // The warning is only stored; it becomes visible through Print or GetMessages.
            if (!this.Warnings.ContainsKey(messageHead))
            {
                this.Warnings.Add(messageHead, new HashSet<string>());
            }

            if (!this.Warnings[messageHead].Contains(message))
            {
                this.Warnings[messageHead].Add(message);
            }
        }

        /// <summary>
        /// Schreibt eine Fehlernachricht in den Logger
        /// </summary>
        /// <param name="ohContext">Meldungskontext</param>
        /// <param name="message">Nachricht</param>
        void IInoApiLogger.LogError(ADClientAble ohContext, string message)
        {
            if (ohContext != null && !(this as IInoApiLogger).MessageElements.Contains(ohContext))
            {
                (this as IInoApiLogger).MessageElements.Add(ohContext);
            }
            // Same trimming and grouping as LogInfo; errors are also only stored until Print or
            // GetMessages runs.
            message = message.Trim();

            string messageHead = "";

            if (ohContext != null)
            {
                messageHead = ohContext.MetaName + " " + ohContext.DisplayName;
            }

            // Error headings are created the same way as info headings, "" for messages without
            // context.
            if (!this.Errors.ContainsKey(messageHead))
            {
                this.Errors.Add(messageHead, new HashSet<string>());
            }

            if (!this.Errors[messageHead].Contains(message))
            {
                this.Errors[messageHead].Add(message);
            }
        }

        /// <summary>
        /// Schreibt eine Ausnahme in den Logger
        /// </summary>
        /// <param name="ohContext">Meldungskontext</param>
        /// <param name="ex">Ausnahme</param>
        void IInoApiLogger.LogException(ADClientAble ohContext, Exception ex)
        {
            // The context is recorded although exceptions are not grouped by heading, so the
            // element still shows up in MessageElements.
            if (ohContext != null && !(this as IInoApiLogger).MessageElements.Contains(ohContext))
            {
                (this as IInoApiLogger).MessageElements.Add(ohContext);
            }

            //Zur Liste von Exceptions hinzufügen, falls Instanz noch nicht vorhanden
            if (!this.Exceptions.Contains(ex))
            {
                // Duplicates are detected by instance, so logging the same exception object again
                // adds nothing.
                this.Exceptions.Add(ex);
            }

            // Output and dialog are queued even when the exception was already stored, so each
            // call shows it again.
            Ino.Window?.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                new SendOrPostCallback(
                    delegate
                    {
                        // ex.Message is read only when the delegate runs on the dispatcher.
                        Request.SendShowTextInfoRequest(NlsBPMNImport.BPMNLoggerException, ex.Message, true, false);
                        // Each logged exception opens its own error dialog after writing to the
                        // output.
                        StdDialogs.Error(NlsBPMNImport.WizardTitle, NlsBPMNImport.BPMNLoggerError, ex.Message, null);
                    }), 
                 null);

        }

        /// <summary>
        /// Liest alle Messages in der jeweiligen Dictionary ein
        /// </summary>
        /// <param name="dictMessage">Dictionary mit Messages</param>
        /// <returns>Liste mit Messages</returns>
        private List<string> GetMessages(Dictionary<string, HashSet<string>> dictMessage)
        {
            // Shared by GetWarnings, GetErrors and GetInfos; produces the same blocks that Print
            // and GetMessages() build.
            List<string> messages = new List<string>();

            // Headings are sorted with the default string order, so the empty context-free heading
            // comes first.
            foreach ((string message, HashSet<string> texts) in dictMessage.OrderBy(x => x.Key))
            {
                string messageHead = string.IsNullOrEmpty(message) ? "" : message + Environment.NewLine;

                string lastMessage = texts.OrderBy(x=>x).Aggregate(messageHead, (current, text) => current + text + Environment.NewLine);

                // One list entry per heading, each holding the heading line and all its sorted
                // messages.
                messages.Add(lastMessage);
            }

            return messages;
        }

        /// <summary>
        /// Holds the most recently set filename; Clear resets it to empty.
        /// </summary>
        private string Filename { get; set; }

        void IInoApiLogger.SetCurrentFilename(string filename)
        {
            // Example: with Filename empty, a call with "a.bpmn" leaves the flag false; a second
            // call with "b.bpmn" sets it to true. An empty or null argument does not set the flag
            // but blanks Filename, so the next call counts as the first again.
            if (!string.IsNullOrEmpty(this.Filename))
            {
                this.IsMultipleFile = true;
            }
            this.Filename = filename;
        }

        /// <summary>
        /// Once true, it stays true until Clear; SetCurrentFilename never sets it back to false.
        /// </summary>
        private bool IsMultipleFile { get; set; }
    }
}
