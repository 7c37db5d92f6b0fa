/*
 * Runs a single window that hashes a chosen file with MD5 or one of the SHA algorithms and shows
 * the digest as hex. Loading the form or picking a radio button goes through SwitchHashAlgorithm,
 * which caches one algorithm object per name and then recomputes. Browsing, the calculate button
 * and F5 also call Calculate. Calculate reads the path box, keeps the digest in the hashCode field
 * and writes it to the result box, with or without dashes depending on the separator check box.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

namespace FileHashCodeCalculator {
	public class MainForm : Form {

		/// <summary>
		/// Set by SwitchHashAlgorithm and null until the Load handler runs.
		/// </summary>
		private HashAlgorithm currentHashAlgorithm;
		/// <summary>
		/// Keys are the radio buttons' Tag names; each algorithm is created once, reused, and
		/// disposed with the form.
		/// </summary>
		private Hashtable hashAlgorithms = new Hashtable(5);
		private OpenFileDialog openFileDialog;
		private TextBox tbxHashCode;
		private TextBox tbxFilePath;
		private Label lbFilePath;
		private Label lbHashCode;
		private Button btBrowseForFile;
		private Button btCalculate;
		/// <summary>
		/// Keeps the last digest so the separator check box can reformat it without rereading the
		/// file.
		/// </summary>
		private HashCode hashCode = HashCode.Empty;
		private ToolTip toolTip;
		private CheckBox cbxUseSeparator;
		private ErrorProvider errorProvider;
		private GroupBox gbxAlgorithm;
		private RadioButton rbMD5;
		private RadioButton rbSHA1;
		private RadioButton rbSHA256;
		private RadioButton rbSHA384;
		private RadioButton rbSHA512;
		private Button btCopy;
		private IContainer components;

		public MainForm() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
				foreach (IDisposable a in hashAlgorithms.Values) {
					a.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.tbxFilePath = new System.Windows.Forms.TextBox();
			this.tbxHashCode = new System.Windows.Forms.TextBox();
			this.lbFilePath = new System.Windows.Forms.Label();
			this.lbHashCode = new System.Windows.Forms.Label();
			this.btBrowseForFile = new System.Windows.Forms.Button();
			this.btCalculate = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.rbMD5 = new System.Windows.Forms.RadioButton();
			this.rbSHA1 = new System.Windows.Forms.RadioButton();
			this.rbSHA256 = new System.Windows.Forms.RadioButton();
			this.rbSHA384 = new System.Windows.Forms.RadioButton();
			this.rbSHA512 = new System.Windows.Forms.RadioButton();
			this.btCopy = new System.Windows.Forms.Button();
			this.cbxUseSeparator = new System.Windows.Forms.CheckBox();
			this.errorProvider = new System.Windows.Forms.ErrorProvider();
			this.gbxAlgorithm = new System.Windows.Forms.GroupBox();
			this.gbxAlgorithm.SuspendLayout();
			this.SuspendLayout();
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "All files|*.*";
			// 
			// tbxFilePath
			// 
			this.tbxFilePath.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.tbxFilePath.Location = new System.Drawing.Point(16, 32);
			this.tbxFilePath.Name = "tbxFilePath";
			this.tbxFilePath.Size = new System.Drawing.Size(312, 20);
			this.tbxFilePath.TabIndex = 1;
			this.tbxFilePath.Text = "";
			this.tbxFilePath.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			this.tbxFilePath.TextChanged += new System.EventHandler(this.tbxFilePath_TextChanged);
			this.tbxFilePath.Enter += new System.EventHandler(this.tbxFilePath_Enter);
			// 
			// tbxHashCode
			// 
			this.tbxHashCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbxHashCode.Location = new System.Drawing.Point(16, 240);
			this.tbxHashCode.Multiline = true;
			this.tbxHashCode.Name = "tbxHashCode";
			this.tbxHashCode.ReadOnly = true;
			this.tbxHashCode.Size = new System.Drawing.Size(344, 72);
			this.tbxHashCode.TabIndex = 5;
			this.tbxHashCode.Text = "";
			this.toolTip.SetToolTip(this.tbxHashCode, "Here is the hash code computed for the specified file");
			this.tbxHashCode.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			// 
			// lbFilePath
			// 
			this.lbFilePath.Location = new System.Drawing.Point(16, 16);
			this.lbFilePath.Name = "lbFilePath";
			this.lbFilePath.Size = new System.Drawing.Size(64, 16);
			this.lbFilePath.TabIndex = 0;
			this.lbFilePath.Text = "File path:";
			// 
			// lbHashCode
			// 
			this.lbHashCode.Location = new System.Drawing.Point(16, 224);
			this.lbHashCode.Name = "lbHashCode";
			this.lbHashCode.Size = new System.Drawing.Size(64, 16);
			this.lbHashCode.TabIndex = 4;
			this.lbHashCode.Text = "Hash code:";
			// 
			// btBrowseForFile
			// 
			this.btBrowseForFile.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btBrowseForFile.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btBrowseForFile.Image = ((System.Drawing.Image)(resources.GetObject("btBrowseForFile.Image")));
			this.btBrowseForFile.Location = new System.Drawing.Point(336, 30);
			this.btBrowseForFile.Name = "btBrowseForFile";
			this.btBrowseForFile.Size = new System.Drawing.Size(24, 24);
			this.btBrowseForFile.TabIndex = 2;
			this.toolTip.SetToolTip(this.btBrowseForFile, "Browse for file");
			this.btBrowseForFile.Click += new System.EventHandler(this.btBrowseForFile_Click);
			this.btBrowseForFile.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			// 
			// btCalculate
			// 
			this.btCalculate.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btCalculate.Enabled = false;
			this.btCalculate.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btCalculate.Image = ((System.Drawing.Image)(resources.GetObject("btCalculate.Image")));
			this.btCalculate.Location = new System.Drawing.Point(304, 320);
			this.btCalculate.Name = "btCalculate";
			this.btCalculate.Size = new System.Drawing.Size(24, 24);
			this.btCalculate.TabIndex = 7;
			this.toolTip.SetToolTip(this.btCalculate, "Calculate hash code");
			this.btCalculate.Click += new System.EventHandler(this.btCalculate_Click);
			this.btCalculate.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			// 
			// rbMD5
			// 
			this.rbMD5.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.rbMD5.Checked = true;
			this.rbMD5.Location = new System.Drawing.Point(8, 24);
			this.rbMD5.Name = "rbMD5";
			this.rbMD5.Size = new System.Drawing.Size(320, 24);
			this.rbMD5.TabIndex = 0;
			this.rbMD5.TabStop = true;
			this.rbMD5.Tag = "MD5";
			this.rbMD5.Text = "MD5 (16 bytes)";
			this.toolTip.SetToolTip(this.rbMD5, "MD5 hash algorithm (16 bytes code)");
			this.rbMD5.CheckedChanged += new System.EventHandler(this.algorithmRadioButton_CheckedChanged);
			// 
			// rbSHA1
			// 
			this.rbSHA1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.rbSHA1.Location = new System.Drawing.Point(8, 48);
			this.rbSHA1.Name = "rbSHA1";
			this.rbSHA1.Size = new System.Drawing.Size(320, 24);
			this.rbSHA1.TabIndex = 1;
			this.rbSHA1.Tag = "SHA1";
			this.rbSHA1.Text = "SHA1 (20 bytes)";
			this.toolTip.SetToolTip(this.rbSHA1, "SHA1 hash algorithm (20 bytes code)");
			this.rbSHA1.CheckedChanged += new System.EventHandler(this.algorithmRadioButton_CheckedChanged);
			// 
			// rbSHA256
			// 
			this.rbSHA256.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.rbSHA256.Location = new System.Drawing.Point(8, 72);
			this.rbSHA256.Name = "rbSHA256";
			this.rbSHA256.Size = new System.Drawing.Size(320, 24);
			this.rbSHA256.TabIndex = 2;
			this.rbSHA256.Tag = "SHA256";
			this.rbSHA256.Text = "SHA256 (32 bytes)";
			this.toolTip.SetToolTip(this.rbSHA256, "SHA256 hash algorithm (32 bytes code)");
			this.rbSHA256.CheckedChanged += new System.EventHandler(this.algorithmRadioButton_CheckedChanged);
			// 
			// rbSHA384
			// 
			this.rbSHA384.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.rbSHA384.Location = new System.Drawing.Point(8, 96);
			this.rbSHA384.Name = "rbSHA384";
			this.rbSHA384.Size = new System.Drawing.Size(320, 24);
			this.rbSHA384.TabIndex = 3;
			this.rbSHA384.Tag = "SHA384";
			this.rbSHA384.Text = "SHA384 (48 bytes)";
			this.toolTip.SetToolTip(this.rbSHA384, "SHA384 hash algorithm (48 bytes code)");
			this.rbSHA384.CheckedChanged += new System.EventHandler(this.algorithmRadioButton_CheckedChanged);
			// 
			// rbSHA512
			// 
			this.rbSHA512.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.rbSHA512.Location = new System.Drawing.Point(8, 120);
			this.rbSHA512.Name = "rbSHA512";
			this.rbSHA512.Size = new System.Drawing.Size(320, 24);
			this.rbSHA512.TabIndex = 4;
			this.rbSHA512.Tag = "SHA512";
			this.rbSHA512.Text = "SHA512 (64 bytes)";
			this.toolTip.SetToolTip(this.rbSHA512, "SHA512 hash algorithm (64 bytes code)");
			this.rbSHA512.CheckedChanged += new System.EventHandler(this.algorithmRadioButton_CheckedChanged);
			// 
			// btCopy
			// 
			this.btCopy.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btCopy.Enabled = false;
			this.btCopy.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btCopy.Image = ((System.Drawing.Image)(resources.GetObject("btCopy.Image")));
			this.btCopy.Location = new System.Drawing.Point(336, 320);
			this.btCopy.Name = "btCopy";
			this.btCopy.Size = new System.Drawing.Size(24, 24);
			this.btCopy.TabIndex = 8;
			this.toolTip.SetToolTip(this.btCopy, "Copy calculated hash code to the clipboard");
			this.btCopy.Click += new System.EventHandler(this.btCopy_Click);
			// 
			// cbxUseSeparator
			// 
			this.cbxUseSeparator.Location = new System.Drawing.Point(16, 320);
			this.cbxUseSeparator.Name = "cbxUseSeparator";
			this.cbxUseSeparator.Size = new System.Drawing.Size(96, 16);
			this.cbxUseSeparator.TabIndex = 6;
			this.cbxUseSeparator.Text = "Use separator";
			this.cbxUseSeparator.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			this.cbxUseSeparator.CheckedChanged += new System.EventHandler(this.cbxUseSeparator_CheckedChanged);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// gbxAlgorithm
			// 
			this.gbxAlgorithm.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.gbxAlgorithm.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.rbMD5,
																					   this.rbSHA1,
																					   this.rbSHA256,
																					   this.rbSHA384,
																					   this.rbSHA512});
			this.gbxAlgorithm.Location = new System.Drawing.Point(16, 64);
			this.gbxAlgorithm.Name = "gbxAlgorithm";
			this.gbxAlgorithm.Size = new System.Drawing.Size(344, 152);
			this.gbxAlgorithm.TabIndex = 3;
			this.gbxAlgorithm.TabStop = false;
			this.gbxAlgorithm.Text = "Algorithm";
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(374, 360);
			this.Controls.Add(this.gbxAlgorithm);
			this.Controls.Add(this.cbxUseSeparator);
			this.Controls.Add(this.tbxHashCode);
			this.Controls.Add(this.tbxFilePath);
			this.Controls.Add(this.btBrowseForFile);
			this.Controls.Add(this.lbFilePath);
			this.Controls.Add(this.lbHashCode);
			this.Controls.Add(this.btCalculate);
			this.Controls.Add(this.btCopy);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.Text = "File Hash Code Calculator";
			this.TopMost = true;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Activated += new System.EventHandler(this.MainForm_Activated);
			this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
			this.gbxAlgorithm.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		[STAThread]
		static void Main() {
			Application.Run(new MainForm());
		}

		/// <summary>
		/// The MD5 button is checked before its handler is attached, so no event selects the first
		/// algorithm; this call does.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e) {
			SwitchHashAlgorithm("MD5");
		}

		private void MainForm_Activated(object sender, EventArgs e) {
			Opacity = 1;
			Refresh();
		}

		private void MainForm_Deactivate(object sender, EventArgs e) {
			Opacity = 0.9d;
			Refresh();
		}

		private void MainForm_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.F5) {
				Calculate();
			}
		}

		private void btBrowseForFile_Click(object sender, EventArgs e) {
			// Seeding the dialog with the typed path opens it at that file. Calculate runs even
			// when the dialog is cancelled, so a typed path is hashed either way.
			openFileDialog.FileName = tbxFilePath.Text;
			if (openFileDialog.ShowDialog() == DialogResult.OK) {
				tbxFilePath.Text = openFileDialog.FileName;
			}
			Calculate();
		}

		private void tbxFilePath_TextChanged(object sender, EventArgs e) {
			// Editing the path clears any error icon left by a failed read.
			btCalculate.Enabled = (tbxFilePath.Text != string.Empty);
			errorProvider.SetError(tbxFilePath, string.Empty);
		}

		private void tbxFilePath_Enter(object sender, EventArgs e) {
			tbxFilePath.SelectionStart = 0;
			tbxFilePath.SelectionLength = tbxFilePath.Text.Length;
		}

		private void btCalculate_Click(object sender, EventArgs e) {
			// BeginInvoke - Perform updates to the user interface controls while the cursor is still the
			//  loading / hourglass if the calculation happens 'very' fast.
			BeginInvoke(new ThreadStart(Calculate));
		}

		private void algorithmRadioButton_CheckedChanged(object sender, EventArgs e) {
			// A selection change fires this for both the unchecked and the checked button; only
			// the checked one switches.
			if (((RadioButton)sender).Checked) {
				SwitchHashAlgorithm((string)((Control)sender).Tag);
			}
		}

		private void cbxUseSeparator_CheckedChanged(object sender, EventArgs e) {
			if (hashCode != HashCode.Empty) {
				tbxHashCode.Text = (cbxUseSeparator.Checked ? hashCode.ToString("D") : hashCode.ToString("N"));
			}
		}

		private void btCopy_Click(object sender, EventArgs e) {
			Clipboard.SetDataObject(tbxHashCode.Text, true);
		}

		public void SwitchHashAlgorithm(string algorithmName) {
			// The lookup or creation runs under a lock on the form, so the cache and the current
			// algorithm change together.
			lock(this) {
				if (hashAlgorithms.ContainsKey(algorithmName)) {
					currentHashAlgorithm = (HashAlgorithm)hashAlgorithms[algorithmName];
				} else {
					currentHashAlgorithm = HashAlgorithm.Create(algorithmName);
					hashAlgorithms.Add(algorithmName, currentHashAlgorithm);
				}
			}
			Calculate();
		}

		public void Calculate() {

			// An empty path ends here, so the Load call and algorithm switches do nothing until a
			// path is entered.
			if (tbxFilePath.Text == string.Empty) {
				return;
			}

			Cursor = Cursors.WaitCursor;
			// Cleared first, so a failed read leaves the empty state and the check below shows
			// nothing.
			hashCode = HashCode.Empty;

			try {
				// With FileShare.None, the open fails with IOException while another handle
				// already has the file open.
				using (FileStream fs = new FileStream(tbxFilePath.Text, FileMode.Open, FileAccess.Read, FileShare.None)) {
					hashCode = currentHashAlgorithm.ComputeHash(fs);
					fs.Close();
				}
			} catch (IOException ex) {
				errorProvider.SetIconAlignment(tbxFilePath, ErrorIconAlignment.MiddleLeft);
				errorProvider.SetError(tbxFilePath, ex.Message);
				MessageBox.Show(this, ex.Message, "An error occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, "An error occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
			} finally {
				// Runs whether or not the read worked, so an old digest never stays visible after
				// a new failure.
				tbxHashCode.Text = string.Empty;
				Cursor = Cursors.Default;
			}

			if (hashCode != HashCode.Empty) {
				tbxHashCode.Text = (cbxUseSeparator.Checked ? hashCode.ToString("D") : hashCode.ToString("N"));
			}
			
			btCopy.Enabled = true;
		}
	}

}
