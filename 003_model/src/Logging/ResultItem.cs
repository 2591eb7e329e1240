/*
 * Result-list entry carrying one log message, its severity and source file, built on a name item
 * that shows the related element. Message and MessageType raise property-change notifications only
 * when their value actually changes.
 */
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Controls.ADClientAbleName;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Logging
{
    public class ResultItem : ADClientAbleNameItem
    {
        private string _message;
        private ResultItemType _messageType;
        public string Message
        {
            get => _message;
            set
            {
                // Trimming before the comparison means messages that differ only in surrounding
                // whitespace count as unchanged and raise no notification.
                value = value?.Trim();
                if (value == _message)
                    return;
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public ResultItemType MessageType
        {
            get => _messageType;
            set
            {
                if (value == _messageType)
                    return;
                _messageType = value;
                OnPropertyChanged(nameof(MessageType));
            }
        }

        public string Filename { get; set; }

        /// <summary>
        /// The display name defaults to a no-element text; a non-null context that does not support
        /// attribute modification throws an invalid cast here.
        /// </summary>
        public ResultItem(ADClientAble oh)
        {
            DisplayName = NlsBPMNImport.NoElement;
            RenameElement = (ADM2AttrModifyAble) oh;
        }

        /// <summary>
        /// Copies only display-related fields from another item; message, type and file name are
        /// kept.
        /// </summary>
        internal void Assign(ADClientAbleNameItem item)
        {
            DisplayName = item.DisplayName;
            HasAccess = item.HasAccess;
            NodeSymbol = item.NodeSymbol;
            SeqText = item.SeqText;
            TextColour = item.TextColour;
            ShowIcon = item.ShowIcon;
        }

        /// <summary>
        /// Severity comes first, for example "Warning Text missing".
        /// </summary>
        public override string ToString()
        {
            return MessageType + " " + Message;
        }
    }
}
