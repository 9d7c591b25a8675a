using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ADNCutter
{
    /// <summary>
    /// The main window: enzyme sites, one a line with ^ at the cut, are cut out of the chosen
    /// sequence files and each file's fragments are listed.
    /// </summary>
    class MainForm : Form
    {
        TextBox sitesBox = new TextBox();
        CheckBox regularExpressions = new CheckBox();
        Button cutButton = new Button();
        ProgressBar progressBar = new ProgressBar();
        Label fileLabel = new Label();
        TextBox resultBox = new TextBox();

        public MainForm()
        {
            Text = "ADNCutter";
            ClientSize = new System.Drawing.Size(640, 480);
            sitesBox.Multiline = true;
            sitesBox.ScrollBars = ScrollBars.Vertical;
            sitesBox.Height = 80;
            regularExpressions.Text = "Regular expressions";
            cutButton.Text = "Open and cut sequence files...";
            cutButton.Click += CutButton_Click;
            resultBox.Multiline = true;
            resultBox.ReadOnly = true;
            // Wrapped, since Mono's TextBox measures long unwrapped lines very slowly.
            resultBox.ScrollBars = ScrollBars.Vertical;
            resultBox.Dock = DockStyle.Fill;
            // The last control added is docked topmost.
            Control[] rows = { fileLabel, progressBar, cutButton, regularExpressions, sitesBox };
            foreach (Control row in rows)
            {
                row.Dock = DockStyle.Top;
            }
            Controls.Add(resultBox);
            Controls.AddRange(rows);
        }

        void CutButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            // Read here, as the worker's thread may not touch the controls.
            string sites = sitesBox.Text;
            bool isRegex = regularExpressions.Checked;
            string[] fileNames = dialog.FileNames;

            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += (s, args) => args.Result = Cut(sites, isRegex, fileNames, worker);
            worker.ProgressChanged += (s, args) =>
            {
                progressUpdate update = (progressUpdate)args.UserState;
                progressBar.Value = args.ProgressPercentage;
                fileLabel.Text = "File " + (update.fileIndex + 1) + " of " + fileNames.Length + ": " + update.FileName;
                // Painted now, as the stream of reports leaves no idle time for a later paint.
                fileLabel.Refresh();
            };
            worker.RunWorkerCompleted += (s, args) =>
            {
                resultBox.Text = args.Error != null ? args.Error.Message : (string)args.Result;
                cutButton.Enabled = true;
            };
            cutButton.Enabled = false;
            resultBox.Text = "";
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Cuts each file at the sites and lists, under the file's name, one fragment a line with
        /// its first and last position (1-based) and its sequence. A fragment runs from the cut in
        /// the site before it to the cut in the site after it.
        /// </summary>
        internal static string Cut(string sites, bool isRegex, string[] fileNames, BackgroundWorker worker)
        {
            List<Enzyme> enzymes = new List<Enzyme>();
            foreach (string line in sites.Split('\n'))
            {
                string site = line.Trim();
                if (site.Length == 0)
                {
                    continue;
                }

                // A line without ^ has all of it before the cut.
                string[] sides = site.Split(new[] { '^' }, 2);
                Enzyme enzyme = new Enzyme();
                enzyme.beforeTheCut = sides[0];
                enzyme.afterTheCut = sides.Length > 1 ? sides[1] : "";
                enzymes.Add(enzyme);
            }

            // Group 1 captures the part before the cut, groupIndex the part after it.
            string[] separators = new string[enzymes.Count];
            int[] groupIndex = new int[enzymes.Count];
            for (int i = 0; i < enzymes.Count; i++)
            {
                if (isRegex)
                {
                    separators[i] = "(" + enzymes[i].beforeTheCut + ")(" + enzymes[i].afterTheCut + ")";
                    groupIndex[i] = new Regex(enzymes[i].beforeTheCut).GetGroupNumbers().Length + 1;
                }
                else
                {
                    separators[i] = enzymes[i].beforeTheCut + enzymes[i].afterTheCut;
                }
            }

            StringBuilder result = new StringBuilder();
            for (int f = 0; f < fileNames.Length; f++)
            {
                progressUpdate update = new progressUpdate();
                update.FileName = fileNames[f];
                update.fileIndex = f;
                worker.ReportProgress(0, update);
                result.AppendLine(fileNames[f]);
                using (StreamReader reader = new StreamReader(fileNames[f]))
                {
                    if (isRegex)
                    {
                        ZENBEREXTokenizerRE tokenizer = new ZENBEREXTokenizerRE(reader, separators, groupIndex, worker, update);
                        while (tokenizer.HasToken())
                        {
                            TokenRE token = tokenizer.NextToken();
                            AppendFragment(result, token.s2Match ?? "", token.Item, token.e1Match ?? "", token.sIndex, token.eIndex);
                        }
                    }
                    else
                    {
                        ZENBEREXTokenizer tokenizer = new ZENBEREXTokenizer(reader, separators, worker, update);
                        while (tokenizer.HasToken())
                        {
                            Token token = tokenizer.NextToken();
                            string after = token.sIndexSeparator == -1 ? "" : enzymes[token.sIndexSeparator].afterTheCut;
                            string before = token.eIndexSeparator == -1 ? "" : enzymes[token.eIndexSeparator].beforeTheCut;
                            AppendFragment(result, after, token.Item, before, token.sIndex, token.eIndex);
                        }
                    }
                }
            }
            return result.ToString();
        }

        static void AppendFragment(StringBuilder result, string after, string item, string before, int sIndex, int eIndex)
        {
            result.AppendLine((sIndex - after.Length) + "-" + (eIndex + before.Length) + " " + after + item + before);
        }
    }
}
