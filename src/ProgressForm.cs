/*
 * Shows a small always-on-top progress window with a bar running from 0 to max and a text label.
 * Callers create it, call Increment once per work step, and dispose it when done. Each update
 * calls DoEvents so the window repaints while the caller's loop holds the UI thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace DrateNor
{
    public class ProgressForm : Form
    {
        private readonly string _format;

        public ProgressForm(UIApplication uiApp, string caption, string format, int max)
        {
            UIDocument uidoc = uiApp.ActiveUIDocument;
            // The document is used only to read the host version for the check below.
            Document doc = uidoc.Document;
            InitializeComponent();
            _format = format;
            Text = caption;

            // For example, format "Item {0}" gives "Item 0" here; a null format shows the caption
            // instead.
            label1.Text = _format == null ? caption : string.Format(_format, 0);

            progressBar1.Minimum = 0;
            progressBar1.Maximum = max;
            progressBar1.Value = 0;

            // The constructor shows the window only when the version string is exactly "2017" or
            // "2018".
            if (doc.Application.VersionNumber == "2017" || doc.Application.VersionNumber == "2018")
            {
                Show();
            }

            System.Windows.Forms.Application.DoEvents();
        }

        public void Increment(string s)
        {
            // A value past Maximum makes ProgressBar throw ArgumentOutOfRangeException, and this
            // overload lets it propagate.
            progressBar1.Value += 1;
            label1.Text = s;
            System.Windows.Forms.Application.DoEvents();
        }

        public void Increment()
        {
            // Once the bar reaches max, the throw from a further step is caught and dropped, so
            // the bar and label stay unchanged.
            try
            {
                progressBar1.Value += 1;
                if (_format != null)
                {
                    // With max 10 and format "{0} of 10", the third call shows "3 of 10".
                    label1.Text = string.Format(_format, progressBar1.Value);
                }
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ProgressForm));
            progressBar1 = new ProgressBar();
            label1 = new Label();
            SuspendLayout();
            // 
            // progressBar1
            // 
            progressBar1.Location = new Point(11, 25);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new Size(406, 23);
            progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.BackColor = Color.Transparent;
            label1.Location = new Point(8, 7);
            label1.Name = "label1";
            label1.Size = new Size(84, 16);
            label1.TabIndex = 1;
            label1.Text = "Processing...";
            // 
            // ProgressForm
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            ClientSize = new Size(429, 61);
            ControlBox = false;
            Controls.Add(progressBar1);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ProgressForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "QUAVOVEX Nordic - Working...";
            TopMost = true;
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
        private System.ComponentModel.IContainer components = null;
        public ProgressBar progressBar1;
        public Label label1;

    }
}
