/*
 * Drives a shown MainForm through its named controls to check hashing, switching algorithms,
 * separator formatting, copying, error reporting and fading. xUnit builds a new instance for each
 * test, so every test gets its own form and its own temp file holding "abc". A WinForms timer,
 * ticking inside any modal loop, closes every other open form, so dialogs return and their count
 * can be asserted. Parallel runs are turned off for the assembly, which keeps that scan of
 * Application.OpenForms from closing another test's forms.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileHashCodeCalculator.Tests {
	public class MainFormTests : IDisposable {

		/// <summary>
		/// The uppercase, unseparated digest the form is expected to show for the file's contents.
		/// </summary>
		private const string MD5 = "900150983CD24FB0D6963F7D28E17F72";
		private readonly string path = Path.GetTempFileName();
		private readonly MainForm form = new MainForm();
		private readonly Timer boxCloser = new Timer();
		private int boxesClosed;

		public MainFormTests() {
			File.WriteAllText(path, "abc");
			// Closes the message boxes and file dialog that the form opens, which are modal.
			boxCloser.Interval = 200;
			boxCloser.Tick += delegate {
				// A copy is enumerated because closing a form removes it from
				// Application.OpenForms while the loop walks it.
				foreach (Form other in new ArrayList(Application.OpenForms)) {
					if (other != form) {
						other.Close();
						boxesClosed++;
					}
				}
			};
			boxCloser.Start();
			form.Show();
			// Lets the form handle its pending load and show messages before a test touches its
			// controls.
			Application.DoEvents();
		}

		public void Dispose() {
			boxCloser.Dispose();
			form.Dispose();
			File.Delete(path);
		}

		private T Find<T>(string name) where T : Control {
			// Searches nested controls too; indexing with [0] throws if no control has that name.
			return (T)form.Controls.Find(name, true)[0];
		}

		private TextBox PathBox { get { return Find<TextBox>("tbxFilePath"); } }

		private TextBox HashBox { get { return Find<TextBox>("tbxHashCode"); } }

		private static void Raise(Control control, string method, EventArgs e) {
			// Calls the protected On* handler by reflection to fire the event without real input.
			control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}

		[Fact]
		public void StartsOnMD5AndF5HashesTheTypedPath() {
			Assert.Equal("File Hash Code Calculator", form.Text);
			Assert.True(Find<RadioButton>("rbMD5").Checked);
			PathBox.Text = path;
			Raise(PathBox, "OnKeyDown", new KeyEventArgs(Keys.F5));
			Assert.Equal(MD5, HashBox.Text);
		}

		[Fact]
		public void CalculateButtonIsEnabledByAPathAndHashesIt() {
			Button calculate = Find<Button>("btCalculate");
			Assert.False(calculate.Enabled);
			PathBox.Text = path;
			calculate.PerformClick();
			// Pumps any messages queued by the click before the result is read.
			Application.DoEvents();
			Assert.Equal(MD5, HashBox.Text);
			PathBox.Text = string.Empty;
			Assert.False(calculate.Enabled);
		}

		[Fact]
		public void ChoosingAnAlgorithmRecomputes() {
			PathBox.Text = path;
			string[,] expected = {
				{ "rbSHA1", "A9993E364706816ABA3E25717850C26C9CD0D89D" },
				{ "rbSHA256", "BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD" },
				{ "rbSHA384", "CB00753F45A35E8BB5A03D699AC65007272C32AB0EDED1631A8B605A43FF5BED8086072BA1E7CC2358BAECA134C825A7" },
				{ "rbSHA512", "DDAF35A193617ABACC417349AE20413112E6FA4E89A97EA20A9EEEE64B55D39A2192992A274FC1A836BA3C23A3FEEBBD454D4423643CE80E2A9AC94FA54CA49F" },
				{ "rbMD5", MD5 } };
			// Each radio change is expected to recompute at once; MD5 comes last, so switching
			// back is tested too.
			for (int i = 0; i < expected.GetLength(0); i++) {
				Find<RadioButton>(expected[i, 0]).Checked = true;
				Assert.Equal(expected[i, 1], HashBox.Text);
			}
		}

		[Fact]
		public void SeparatorReformatsWithoutRereadingTheFile() {
			PathBox.Text = path;
			form.Calculate();
			// With the file gone, the separated text must come from the digest already held, not
			// from a new read.
			File.Delete(path);
			CheckBox separator = Find<CheckBox>("cbxUseSeparator");
			separator.Checked = true;
			Assert.Equal("90-01-50-98-3C-D2-4F-B0-D6-96-3F-7D-28-E1-7F-72", HashBox.Text);
			separator.Checked = false;
			Assert.Equal(MD5, HashBox.Text);
		}

		[Fact]
		public void CancelledBrowseRehashesTheCurrentPath() {
			PathBox.Text = path;
			Find<Button>("btBrowseForFile").PerformClick();
			// The timer closed the file dialog as a cancel, and the path and digest are expected
			// to stay.
			Assert.Equal(1, boxesClosed);
			Assert.Equal(path, PathBox.Text);
			Assert.Equal(MD5, HashBox.Text);
		}

		[Fact]
		public void CopyPutsTheShownDigestOnTheClipboard() {
			Button copy = Find<Button>("btCopy");
			Assert.False(copy.Enabled);
			PathBox.Text = path;
			form.Calculate();
			copy.PerformClick();
			Assert.Equal(MD5, Clipboard.GetText());
		}

		[Fact]
		public void UnreadablePathsAreReportedAndClearTheDigest() {
			ErrorProvider errors = (ErrorProvider)typeof(MainForm).GetField("errorProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			PathBox.Text = path;
			form.Calculate();
			PathBox.Text = path + ".missing";
			form.Calculate();
			// The missing file is expected to raise one message box, clear the digest and set an
			// error naming the path.
			Assert.Equal(1, boxesClosed);
			Assert.Equal(string.Empty, HashBox.Text);
			Assert.Contains(".missing", errors.GetError(PathBox));
			PathBox.Text = Path.GetTempPath();
			// Just changing the text clears the error; switching algorithm on a directory then
			// raises a second box.
			Assert.Equal(string.Empty, errors.GetError(PathBox));
			form.SwitchHashAlgorithm("SHA1");
			Assert.Equal(2, boxesClosed);
			Assert.Equal(string.Empty, HashBox.Text);
		}

		[Fact]
		public void FadesWhileInactive() {
			Raise(form, "OnDeactivate", EventArgs.Empty);
			// Losing activation is expected to set opacity to 0.9, and regaining it to restore 1.
			Assert.Equal(0.9d, form.Opacity);
			Raise(form, "OnActivated", EventArgs.Empty);
			Assert.Equal(1d, form.Opacity);
		}
	}
}
