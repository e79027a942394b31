/*
 * A WinForms progress window that reports a multi-step conversion run inside Revit. Callers reset
 * the bar with InitializeOrReset, advance it with Increment, and report each step by key string
 * through SetLabelText and ChangeImage. Each of these calls Application.DoEvents, so the window
 * repaints and handles clicks while the caller's loop keeps the UI thread busy. Stopping is
 * cooperative: the Stop button only raises the static AbortFlag, and the running code has to poll
 * GetAbortFlag to see it.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace DrateNor
{
    public class DrateNorProgressForm : System.Windows.Forms.Form
    {
        public void Increment()
        {
            // After a reset, callers must not increment more than Maximum times, because
            // ProgressBar rejects a Value above Maximum.
            progressBar.Value++;
            // Pumping messages here lets the bar repaint and lets a Stop click register between
            // work items.
            Application.DoEvents();
        }

        /// <summary>
        /// Step keys must match exactly, including case and the "RenameVeiws" spelling. An unknown
        /// key changes no image but still pumps messages.
        /// </summary>
        public void ChangeImage(string step, System.Drawing.Image image)
        {
            if (step == "GetData")
            {
                pBGetData.Image = image;
            }
            else
            if (step == "BindParameters")
            {
                pBBindParameters.Image = image;
            }
            else
            if (step == "ConvertInfo")
            {
                pBConvertInfo.Image = image;
            }
            else
            if (step == "ConvertTypes")
            {
                pBConvertTypes.Image = image;
            }
            else
            if (step == "ConvertInstances")
            {
                pBConvertInstances.Image = image;

            }
            else
            if (step == "RenameSchedules")
            {
                pBRenameSchedules.Image = image;
            }
            else
            if (step == "RenameVeiws")
            {
                pBRenameVeiws.Image = image;
            }

            Application.DoEvents();
        }

        /// <summary>
        /// This flag is static, so every instance shares it. The constructor clears it, and
        /// BtStop_Click sets it.
        /// </summary>
        public static bool AbortFlag = false;

        /// <summary>
        /// Gives other classes in the assembly a read of the stop request, so they can end their
        /// loops early.
        /// </summary>
        static internal bool GetAbortFlag()
        {
            return AbortFlag;
        }
        /// <summary>
        /// Define our progress bar parameter values.
        /// </summary>
        public DrateNorProgressForm(UIApplication uiApp)
        {
            UIDocument uidoc = uiApp.ActiveUIDocument;
            Document doc = uidoc.Document;

            // The flag is cleared before anything else, so a stop from an earlier run does not
            // abort this one.
            AbortFlag = false;
            InitializeComponent();

            // Get the Revit File name
            string s = Path.GetFileNameWithoutExtension(doc.PathName);

            // For workshared models the name comes from the central model path, not the local copy
            // that doc.PathName points to.
            if (doc.IsWorkshared)
            {
                s = Path.GetFileNameWithoutExtension(ModelPathUtils.ConvertModelPathToUserVisiblePath(doc.GetWorksharingCentralModelPath()));
            }

            // Tag keeps the model's file name without extension; no code in this class reads it
            // back.
            this.Tag = s;

            this.progressBar.Minimum = 0;
            this.progressBar.Maximum = 100;
            this.progressBar.Value = 0;

            // The window is shown here only when Revit reports version "2017" or "2018"; for other
            // versions the constructor leaves it hidden.
            if (doc.Application.VersionNumber == "2017" || doc.Application.VersionNumber == "2018")
            {
                this.Show();
            }

            Application.DoEvents();
        }

        /// <summary>
        /// The result is set to OK only when the button text is "Close". For example, after
        /// SetButtonText("BtUpdate", "Close") a click closes with OK, while a click on
        /// "&amp;Convert" closes with the result left as it was.
        /// </summary>
        private void BtUpdate_Click(object sender, EventArgs e)
        {
            if (((Button)sender).Text == "Close")
            {
                this.DialogResult = DialogResult.OK;
            }
            this.Close();
        }

        /// <summary>
        /// 512 is the Win32 CS_NOCLOSE window class style, which greys out the caption's close box.
        /// </summary>
        private const int CP_DISABLE_CLOSE_BUTTON = 512;

        /// <summary>
        /// A non-empty format replaces the default text for the step. An empty format builds the
        /// default from pb. For example, with Value 3 and Maximum 10, step "Steps" shows "Steps: 3
        /// of 10 steps processed...". format must not be null, since its Length is read.
        /// </summary>
        internal void SetLabelText(ProgressBar pb, string step, string format)
        {

            if (step == "Steps")
            {
                if (format.Length > 0)
                {
                    Steps.Text = format;
                }
                else
                {
                    Steps.Text = System.String.Format("Steps: {0} of {1} steps processed...", pb.Value, pb.Maximum);
                }                
            }
            else
            if (step == "GetData")
            {
                if (format.Length > 0)
                {
                    GetDataLB.Text = format;
                }
                else
                {
                    // Unlike the other steps, the GetData default text does not use pb's counts.
                    GetDataLB.Text = System.String.Format("Getting data ready: Getting data ready for conversion...");
                }
               
            }
            else
            if (step == "BindParameters")
            {
                if (format.Length > 0)
                {
                    BindParametersLB.Text = format;
                } else
                {
                    BindParametersLB.Text = System.String.Format("Bind new parameters: {0} of {1} parameters processed...", pb.Value, pb.Maximum); 
                }
                
            }
            else
            if (step == "ConvertInfo")
            {
                if (format.Length > 0)
                {
                    ConvertInfoLB.Text = format;
                }
                else
                {
                    ConvertInfoLB.Text = System.String.Format("Convert Project Info: {0} of {1} parameters processed...", pb.Value, pb.Maximum);
                }
            }
            else
            if (step == "ConvertTypes")
            {
                if (format.Length > 0)
                {
                    ConvertTypesLB.Text = format;
                } else
                {
                    ConvertTypesLB.Text = System.String.Format("Convert Types: {0} of {1} parameters processed...", pb.Value, pb.Maximum);
                }
                
            } else
            if (step == "ConvertInstances")
            {
                if (format.Length > 0)
                {
                    ConvertInstancesLB.Text = format;
                }
                else
                {
                    ConvertInstancesLB.Text = System.String.Format("Convert Instance: {0} of {1} elements processed...", pb.Value, pb.Maximum);
                }
                
            } else
            if (step == "RenameSchedules")
            {
                if (format.Length > 0)
                {
                    RenameSchedulesLB.Text = format;
                }
                else
                {
                    RenameSchedulesLB.Text = System.String.Format("Rename Schedules: {0} of {1} schedules processed...", pb.Value, pb.Maximum);
                }
                
            } else
            if (step == "RenameVeiws")
            {
                if (format.Length > 0)
                {
                    RenameVeiwsLB.Text = format;
                } else
                {
                    RenameVeiwsLB.Text = System.String.Format("Rename Views: {0} of {1} views processed...", pb.Value, pb.Maximum);
                }
            }
            
            Application.DoEvents();
        }

        /// <summary>
        /// Call this before each counted step: it sets the window title and gives the bar a range
        /// of 0..max with the value at 0, so the next Increment and default label text count from
        /// there.
        /// </summary>
        internal void InitializeOrReset(string caption, int max)
        {
            this.Text = caption;
            this.progressBar.Minimum = 0;
            this.progressBar.Maximum = max;
            this.progressBar.Value = 0;
            Application.DoEvents();
        }


        /// <summary>
        /// Buttons are picked by exact control name; any other name changes nothing.
        /// </summary>
        internal void SetButtonText(string button, string format)
        {
            if (button == "BtStop")
            {
                this.BtStop.Text = format;
            }
            if (button == "BtUpdate")
            {
                this.BtUpdate.Text = format;
            }

            Application.DoEvents();
        }

        /// <summary>
        /// Enables or disables a button by exact control name, for example to allow Close only
        /// after the run has finished.
        /// </summary>
        internal void SetButtonState(string button, bool stat)
        {
            if (button == "BtStop")
            {
                this.BtStop.Enabled = stat;
            }
            if (button == "BtUpdate")
            {
                this.BtUpdate.Enabled = stat;
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Asks for confirmation first. A Yes only sets the flag and updates the Steps label, and
        /// the work goes on until the caller next checks GetAbortFlag.
        /// </summary>
        private void BtStop_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Do you want to stop the conversion process?", 
                    "QUAVOVEX Nordic - Converting Data Aborting...",
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Steps.Text = "Stopping process...";
                AbortFlag = true;    
            }
        }
        private void DrateNorProgressForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Disposes the designer's component container when disposing explicitly, then lets the
        /// base form release its controls and handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Windows reads this when it creates the handle. ORing CS_NOCLOSE into the class style
        /// disables the close box for the window's whole life.
        /// </summary>
        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                System.Windows.Forms.CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CP_DISABLE_CLOSE_BUTTON;
                return cp;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrateNorProgressForm));
            this.RenameVeiwsLB = new System.Windows.Forms.Label();
            this.BindParametersLB = new System.Windows.Forms.Label();
            this.ConvertInfoLB = new System.Windows.Forms.Label();
            this.ConvertTypesLB = new System.Windows.Forms.Label();
            this.ConvertInstancesLB = new System.Windows.Forms.Label();
            this.RenameSchedulesLB = new System.Windows.Forms.Label();
            this.pBConvertInfo = new System.Windows.Forms.PictureBox();
            this.pBBindParameters = new System.Windows.Forms.PictureBox();
            this.pBRenameVeiws = new System.Windows.Forms.PictureBox();
            this.pBConvertTypes = new System.Windows.Forms.PictureBox();
            this.pBConvertInstances = new System.Windows.Forms.PictureBox();
            this.pBRenameSchedules = new System.Windows.Forms.PictureBox();
            this.BtUpdate = new System.Windows.Forms.Button();
            this.BtStop = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.QUAVOVEXLogo = new System.Windows.Forms.PictureBox();
            this.Steps = new System.Windows.Forms.Label();
            this.GetDataLB = new System.Windows.Forms.Label();
            this.pBGetData = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize) (this.pBConvertInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.pBBindParameters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.pBRenameVeiws)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.pBConvertTypes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.pBConvertInstances)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.pBRenameSchedules)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.QUAVOVEXLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.pBGetData)).BeginInit();
            this.SuspendLayout();
            // 
            // RenameVeiwsLB
            // 
            this.RenameVeiwsLB.AutoSize = true;
            this.RenameVeiwsLB.BackColor = System.Drawing.Color.Transparent;
            this.RenameVeiwsLB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RenameVeiwsLB.Location = new System.Drawing.Point(49, 215);
            this.RenameVeiwsLB.Name = "RenameVeiwsLB";
            this.RenameVeiwsLB.Size = new System.Drawing.Size(379, 23);
            this.RenameVeiwsLB.TabIndex = 1;
            this.RenameVeiwsLB.Text = "Rename Veiws: Awaiting...";
            this.RenameVeiwsLB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // BindParametersLB
            // 
            this.BindParametersLB.AutoSize = true;
            this.BindParametersLB.BackColor = System.Drawing.Color.Transparent;
            this.BindParametersLB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BindParametersLB.Location = new System.Drawing.Point(49, 100);
            this.BindParametersLB.Name = "BindParametersLB";
            this.BindParametersLB.Size = new System.Drawing.Size(379, 23);
            this.BindParametersLB.TabIndex = 1;
            this.BindParametersLB.Text = "Bind new parameters: Awaiting...";
            this.BindParametersLB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ConvertInfoLB
            // 
            this.ConvertInfoLB.AutoSize = true;
            this.ConvertInfoLB.BackColor = System.Drawing.Color.Transparent;
            this.ConvertInfoLB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ConvertInfoLB.Location = new System.Drawing.Point(49, 123);
            this.ConvertInfoLB.Name = "ConvertInfoLB";
            this.ConvertInfoLB.Size = new System.Drawing.Size(379, 23);
            this.ConvertInfoLB.TabIndex = 3;
            this.ConvertInfoLB.Text = "Convert Project Info: Awaiting...";
            this.ConvertInfoLB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ConvertTypesLB
            // 
            this.ConvertTypesLB.AutoSize = true;
            this.ConvertTypesLB.BackColor = System.Drawing.Color.Transparent;
            this.ConvertTypesLB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ConvertTypesLB.Location = new System.Drawing.Point(49, 146);
            this.ConvertTypesLB.Name = "ConvertTypesLB";
            this.ConvertTypesLB.Size = new System.Drawing.Size(379, 23);
            this.ConvertTypesLB.TabIndex = 5;
            this.ConvertTypesLB.Text = "Convert Types: Awaiting...";
            this.ConvertTypesLB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ConvertInstancesLB
            // 
            this.ConvertInstancesLB.AutoSize = true;
            this.ConvertInstancesLB.BackColor = System.Drawing.Color.Transparent;
            this.ConvertInstancesLB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ConvertInstancesLB.Location = new System.Drawing.Point(49, 169);
            this.ConvertInstancesLB.Name = "ConvertInstancesLB";
            this.ConvertInstancesLB.Size = new System.Drawing.Size(379, 23);
            this.ConvertInstancesLB.TabIndex = 7;
            this.ConvertInstancesLB.Text = "Convert Instances: Awaiting...";
            this.ConvertInstancesLB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RenameSchedulesLB
            // 
            this.RenameSchedulesLB.AutoSize = true;
            this.RenameSchedulesLB.BackColor = System.Drawing.Color.Transparent;
            this.RenameSchedulesLB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RenameSchedulesLB.Location = new System.Drawing.Point(49, 192);
            this.RenameSchedulesLB.Name = "RenameSchedulesLB";
            this.RenameSchedulesLB.Size = new System.Drawing.Size(379, 23);
            this.RenameSchedulesLB.TabIndex = 14;
            this.RenameSchedulesLB.Text = "Rename Schedules: Awaiting...";
            this.RenameSchedulesLB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pBConvertInfo
            // 
            this.pBConvertInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pBConvertInfo.ErrorImage = null;
            this.pBConvertInfo.InitialImage = null;
            this.pBConvertInfo.Location = new System.Drawing.Point(26, 126);
            this.pBConvertInfo.Name = "pBConvertInfo";
            this.pBConvertInfo.Size = new System.Drawing.Size(17, 17);
            this.pBConvertInfo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pBConvertInfo.TabIndex = 31;
            this.pBConvertInfo.TabStop = false;
            // 
            // pBBindParameters
            // 
            this.pBBindParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pBBindParameters.ErrorImage = null;
            this.pBBindParameters.InitialImage = null;
            this.pBBindParameters.Location = new System.Drawing.Point(26, 103);
            this.pBBindParameters.Name = "pBBindParameters";
            this.pBBindParameters.Size = new System.Drawing.Size(17, 17);
            this.pBBindParameters.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pBBindParameters.TabIndex = 31;
            this.pBBindParameters.TabStop = false;
            // 
            // pBRenameVeiws
            // 
            this.pBRenameVeiws.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pBRenameVeiws.ErrorImage = null;
            this.pBRenameVeiws.InitialImage = null;
            this.pBRenameVeiws.Location = new System.Drawing.Point(26, 218);
            this.pBRenameVeiws.Name = "pBRenameVeiws";
            this.pBRenameVeiws.Size = new System.Drawing.Size(17, 17);
            this.pBRenameVeiws.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pBRenameVeiws.TabIndex = 31;
            this.pBRenameVeiws.TabStop = false;
            // 
            // pBConvertTypes
            // 
            this.pBConvertTypes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pBConvertTypes.ErrorImage = null;
            this.pBConvertTypes.InitialImage = null;
            this.pBConvertTypes.Location = new System.Drawing.Point(26, 149);
            this.pBConvertTypes.Name = "pBConvertTypes";
            this.pBConvertTypes.Size = new System.Drawing.Size(17, 17);
            this.pBConvertTypes.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pBConvertTypes.TabIndex = 31;
            this.pBConvertTypes.TabStop = false;
            // 
            // pBConvertInstances
            // 
            this.pBConvertInstances.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pBConvertInstances.ErrorImage = null;
            this.pBConvertInstances.InitialImage = null;
            this.pBConvertInstances.Location = new System.Drawing.Point(26, 172);
            this.pBConvertInstances.Name = "pBConvertInstances";
            this.pBConvertInstances.Size = new System.Drawing.Size(17, 17);
            this.pBConvertInstances.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pBConvertInstances.TabIndex = 31;
            this.pBConvertInstances.TabStop = false;
            // 
            // pBRenameSchedules
            // 
            this.pBRenameSchedules.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pBRenameSchedules.ErrorImage = null;
            this.pBRenameSchedules.InitialImage = null;
            this.pBRenameSchedules.Location = new System.Drawing.Point(26, 195);
            this.pBRenameSchedules.Name = "pBRenameSchedules";
            this.pBRenameSchedules.Size = new System.Drawing.Size(17, 17);
            this.pBRenameSchedules.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pBRenameSchedules.TabIndex = 31;
            this.pBRenameSchedules.TabStop = false;
            // 
            // BtUpdate
            // 
            this.BtUpdate.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BtUpdate.Enabled = false;
            this.BtUpdate.Location = new System.Drawing.Point(0, 377);
            this.BtUpdate.Name = "BtUpdate";
            this.BtUpdate.Size = new System.Drawing.Size(454, 23);
            this.BtUpdate.TabIndex = 32;
            this.BtUpdate.Text = "&Convert";
            this.BtUpdate.UseVisualStyleBackColor = true;
            this.BtUpdate.Click += new System.EventHandler(this.BtUpdate_Click);
            // 
            // BtStop
            // 
            this.BtStop.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BtStop.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BtStop.Location = new System.Drawing.Point(0, 354);
            this.BtStop.Name = "BtStop";
            this.BtStop.Size = new System.Drawing.Size(454, 23);
            this.BtStop.TabIndex = 32;
            this.BtStop.Text = "&Stop";
            this.BtStop.UseVisualStyleBackColor = true;
            this.BtStop.Click += new System.EventHandler(this.BtStop_Click);
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.SetColumnSpan(this.progressBar, 2);
            this.progressBar.Location = new System.Drawing.Point(23, 284);
            this.progressBar.Margin = new System.Windows.Forms.Padding(0);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(408, 20);
            this.progressBar.TabIndex = 13;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.Controls.Add(this.QUAVOVEXLogo, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.progressBar, 1, 11);
            this.tableLayoutPanel1.Controls.Add(this.Steps, 2, 9);
            this.tableLayoutPanel1.Controls.Add(this.RenameVeiwsLB, 2, 7);
            this.tableLayoutPanel1.Controls.Add(this.pBRenameVeiws, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.RenameSchedulesLB, 2, 6);
            this.tableLayoutPanel1.Controls.Add(this.pBRenameSchedules, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.ConvertInstancesLB, 2, 5);
            this.tableLayoutPanel1.Controls.Add(this.pBConvertInstances, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.ConvertTypesLB, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.pBConvertTypes, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.ConvertInfoLB, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.pBConvertInfo, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.BindParametersLB, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.pBBindParameters, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.GetDataLB, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.pBGetData, 1, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 15;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(454, 354);
            this.tableLayoutPanel1.TabIndex = 33;
            // 
            // QUAVOVEXLogo
            // 
            this.QUAVOVEXLogo.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.SetColumnSpan(this.QUAVOVEXLogo, 4);
            this.QUAVOVEXLogo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.QUAVOVEXLogo.Image = global::DrateNor.Properties.Resources.DraveRio_logo_300x90;
            this.QUAVOVEXLogo.Location = new System.Drawing.Point(2, 2);
            this.QUAVOVEXLogo.Margin = new System.Windows.Forms.Padding(2);
            this.QUAVOVEXLogo.Name = "QUAVOVEXLogo";
            this.QUAVOVEXLogo.Size = new System.Drawing.Size(450, 73);
            this.QUAVOVEXLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.QUAVOVEXLogo.TabIndex = 32;
            this.QUAVOVEXLogo.TabStop = false;
            // 
            // Steps
            // 
            this.Steps.AutoSize = true;
            this.Steps.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.SetColumnSpan(this.Steps, 2);
            this.Steps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Steps.Location = new System.Drawing.Point(49, 261);
            this.Steps.Name = "Steps";
            this.Steps.Size = new System.Drawing.Size(402, 23);
            this.Steps.TabIndex = 33;
            this.Steps.Text = "Awaiting...";
            this.Steps.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // GetDataLB
            // 
            this.GetDataLB.AutoSize = true;
            this.GetDataLB.BackColor = System.Drawing.Color.Transparent;
            this.GetDataLB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GetDataLB.Location = new System.Drawing.Point(49, 77);
            this.GetDataLB.Name = "GetDataLB";
            this.GetDataLB.Size = new System.Drawing.Size(379, 23);
            this.GetDataLB.TabIndex = 34;
            this.GetDataLB.Text = "Getting data ready: Awaiting...";
            this.GetDataLB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pBGetData
            // 
            this.pBGetData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pBGetData.ErrorImage = null;
            this.pBGetData.InitialImage = null;
            this.pBGetData.Location = new System.Drawing.Point(26, 80);
            this.pBGetData.Name = "pBGetData";
            this.pBGetData.Size = new System.Drawing.Size(17, 17);
            this.pBGetData.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pBGetData.TabIndex = 35;
            this.pBGetData.TabStop = false;
            // 
            // DrateNorProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BtStop;
            this.ClientSize = new System.Drawing.Size(454, 400);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.BtStop);
            this.Controls.Add(this.BtUpdate);
            this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximumSize = new System.Drawing.Size(470, 439);
            this.MinimumSize = new System.Drawing.Size(470, 439);
            this.Name = "DrateNorProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "QUAVOVEX Nordic - Working...";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.DrateNorProgressForm_Load);
            ((System.ComponentModel.ISupportInitialize) (this.pBConvertInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.pBBindParameters)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.pBRenameVeiws)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.pBConvertTypes)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.pBConvertInstances)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.pBRenameSchedules)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (this.QUAVOVEXLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.pBGetData)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region
        public Label RenameVeiwsLB;
        public Label BindParametersLB;
        public Label ConvertInfoLB;
        public Label ConvertTypesLB;
        public Label ConvertInstancesLB;
        public Label RenameSchedulesLB;
        private PictureBox pBConvertInfo;
        private PictureBox pBBindParameters;
        private PictureBox pBRenameVeiws;
        private PictureBox pBConvertTypes;
        private PictureBox pBConvertInstances;
        private PictureBox pBRenameSchedules;
        private Button BtUpdate;
        /// <summary>
        /// It is public so callers can pass it to SetLabelText, which reads its Value and Maximum
        /// for the default texts.
        /// </summary>
        public ProgressBar progressBar;
        private Button BtStop;
        #endregion

        private TableLayoutPanel tableLayoutPanel1;
        private PictureBox QUAVOVEXLogo;
        public Label Steps;
        public Label GetDataLB;
        private PictureBox pBGetData;
        /// <summary>
        /// It holds designer-created components, and Dispose releases it; it stays null when no
        /// such components exist.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
