/*
 * Lets the user pick files in an open file dialog or type their names in a text box. Browsing
 * writes each chosen path quoted on its own line, and GetFiles reads the names back. The callback
 * passed to Init runs after a selection and each time the text box loses focus. Init also sets the
 * dialog title and filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Microsoft.Win32;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.View.Controls
{
    /// <summary>
    /// A text box with the names of the selected files ("name" per line) and a button to select them
    /// </summary>
    public partial class FileSelectionTextBox
    {
        private string _title;
        private string _filter;
        private Action _onSelected;

        public FileSelectionTextBox()
        {
            InitializeComponent();
        }

        public void Init(string title, string files, string filter, Action onSelected)
        {
            _title = title;
            _filter = filter;
            _onSelected = onSelected;
            uxTextBox.Text = files;
        }

        /// <summary>
        /// The file names of the text box; relative ones below <paramref name="directory"/>
        /// </summary>
        public IEnumerable<string> GetFiles(string directory)
        {
            var text = uxTextBox.Text ?? "";
            // Quoted names take precedence: if any quoted part exists, only those are used, e.g.
            // "a.bpmn" plus an unquoted b.bpmn gives just a.bpmn; otherwise each non-empty line is
            // one name.
            var names = Regex.Matches(text, "\"([^\"]+)\"").Select(x => x.Groups[1].Value).ToList();
            if (!names.Any())
                names = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
            return names.Where(x => x.Length > 0)
                .Select(x => string.IsNullOrEmpty(directory) || Path.IsPathRooted(x) || x.Contains("://") ? x : Path.Combine(directory, x))
                .ToList();
        }

        private void UxBrowse_OnClick(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog { Title = _title, Filter = _filter, Multiselect = true };
            if (dlg.ShowDialog() != true)
                return;
            uxTextBox.Text = string.Join("\n", dlg.FileNames.Select(x => "\"" + x + "\""));
            _onSelected?.Invoke();
        }

        private void UxTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            _onSelected?.Invoke();
        }
    }
}
