/*
 * Burns a fixed image file to a disc on its own, driven entirely from Load: it localizes the
 * title, binds the recorder list, selects the drive named by s_Drive_Letter with its slowest write
 * speed, and starts the burn without user input. The burn runs on a BackgroundWorker: DoWork
 * streams the image through BurnHelper, ProgressChanged drives the progress bar and status label,
 * and RunWorkerCompleted reports the outcome and closes the form. m_isBurning is set just before
 * the worker starts and cleared when it completes or fails to start, and while it is set the form
 * refuses to close. A DeviceMonitor watches the selected drive letter and refreshes the media
 * status and speed list when that volume changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Runtime.InteropServices;

namespace BurnMedia
{
    public partial class FormBurnISOtoDiscCopy : Form
    {      
        /// <summary>
        /// Times the burn: reset and started just before RunWorkerAsync, stopped in
        /// RunWorkerCompleted.
        /// </summary>
        System.Diagnostics.Stopwatch _tm = new System.Diagnostics.Stopwatch();
        private bool _busy;
        /// <summary>
        /// Created at most once, in InitBurnTabPage, and only after a recorder was bound; its drive
        /// list is replaced whenever the selected burner changes.
        /// </summary>
        DeviceMonitor _devmon;
        /// <summary>
        /// Blocks FormClosing; true from just before RunWorkerAsync until RunWorkerCompleted, or
        /// until a burn that failed to start is reported.
        /// </summary>
        bool m_isBurning = false;
        /// <summary>
        /// Must be set before the form loads; it is compared as a one-character string with the
        /// character before ":\" in each recorder's display text.
        /// </summary>
        public string s_Drive_Letter;
        string s_Burn_Path;

        public FormBurnISOtoDiscCopy()
        {
            InitializeComponent();
            // The trailing backslash lets Load append "Output.iso" directly to form the image
            // path.
            s_Burn_Path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\EZBurner\\Burn\\";
        }

        /// <summary>
        /// With ValueMember set to "Key", SelectedValue is the Key of the bound item; "as" yields
        /// null when nothing is selected or the key is not a recorder.
        /// </summary>
        public IMAPI2.Interop.IDiscRecorder2 CrtRecorder
        {
            get
            {
                return this._cbxBurners.SelectedValue as IMAPI2.Interop.IDiscRecorder2;
            }
        }

        /// <summary>
        /// Reads the whole file on every call and scans it top to bottom, remembering the latest
        /// section header, and returns the value of the first matching key inside the wanted
        /// section. Matching is exact and case-sensitive with no trimming, so "KEY = x" does not
        /// match "KEY". A missing section, a missing key, or a key line without '=' all give
        /// DEFAULT_VALUE; a missing file throws from ReadAllLines.
        /// </summary>
        public string READ_VALUE(string SECTION, string KEY, string PATH, string DEFAULT_VALUE = "")
        {
            var lines = File.ReadAllLines(PATH);
            var current_section = "";

            // Find value
            foreach (var line in lines)
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current_section = line;
                }
                else if (current_section.Equals(string.Format("[{0}]", SECTION)))
                {
                    // Splitting into at most two parts cuts at the first '=' only, so values may
                    // contain '='; in the wanted section "IDD_SUCCESS=Done=ok" yields "Done=ok".
                    var line_split = line.Split(new[] { '=' }, 2);

                    if (line_split.Length >= 1 && line_split[0] == KEY)
                    {
                        // A key line with no '=' splits into one part and falls back to
                        // DEFAULT_VALUE.
                        return line_split.Length < 2 ? DEFAULT_VALUE : line_split[1];
                    }
                }
            }

            // Return default value
            return DEFAULT_VALUE;
        }
        
        #region FormEventHandler
        private void FormBurnISOtoDiscCopy_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While a burn is running the close is cancelled after a localized notice; callers
            // pass "-1" as default, so a missing entry shows "-1".
            if (m_isBurning)
            {
                string sLanguage = EZBurner.Properties.Settings.Default.sLanguage; //加载语言
                // lang.ini is looked up in the current working directory, so the process must be
                // started from the folder holding it.
                string applicationPath = System.IO.Directory.GetCurrentDirectory();
                applicationPath +=  @"\" + @"lang.ini";
                string sMessage = READ_VALUE(sLanguage, "IDD_MSGBOX_0010", applicationPath, "-1");
                MessageBox.Show(sMessage, EZBurner.Properties.Settings.Default.AppTitleBar, MessageBoxButtons.OK, MessageBoxIcon.Information);
                e.Cancel = true;
                return;
            }
        }

        private void SetLang()
        {
            string sLanguage = EZBurner.Properties.Settings.Default.sLanguage; //加载语言
            string applicationPath = System.IO.Directory.GetCurrentDirectory();
            applicationPath += @"\" + @"lang.ini";

            string sDialog = READ_VALUE(sLanguage, "IDD_BURNING_DISC", applicationPath, "-1");
            this.Text = sDialog;
        }

        private void FormBurnISOtoDiscCopy_Load(object sender, EventArgs e)
        {
            SetLang();//加载语言
            // The image path is fixed; the hidden Select Image button is the only other code that
            // changes it.
            string inputFile = s_Burn_Path + @"Output.iso";
            this._lblFileImage.Text = inputFile;

            try
            {
                _lblUpdate.Text = string.Empty;
                //query for media types on startup
                BurnHelper.GetMediaTypes();              
            }
            catch (TypeInitializationException ex)
            {
                // Only a wrapped COMException is checked; any other inner exception is swallowed
                // and loading continues.
                if (ex.InnerException != null && ex.InnerException is COMException)
                    CheckForIMAPI(ex.InnerException as COMException);
            }
            catch (COMException ex)
            {
                CheckForIMAPI(ex);
            }
            catch (Exception)
            {
                // something went wrong and there is no workaround so bail
                throw;
            }

            // If we have media we can burn and we're not going to show the dialog, start
            Init_cbxBurners();

        }
        #endregion

        #region UIControlEvents

        /// <summary>
        /// Check to see if IMAPI is installed
        /// </summary>
        private void CheckForIMAPI(COMException ex)
        {
            // Only this one HRESULT leads to the install prompt; any other COM error returns
            // silently and loading goes on.
            if(ex.ErrorCode == unchecked((int)0x80040154))
            {
                if (MessageBox.Show(this,
                    "IMAPI2 is not installed on this machine.\n" +
                    "Do you want to install it?",
                    "Error",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    System.Diagnostics.Process.Start("Iexplore.exe",
                        "http://support.microsoft.com/kb/KB932716");
                }
                // The form closes whether or not the user chose to install.
                Close();
            }
        }


        private void _cbxBurners_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reloads the status and speed list for the new recorder before the monitor is
            // retargeted.
            RefreshBurners();

            if (_devmon != null)
            {
                var drives = new List<char>(1);
                // The display text begins with the drive letter, so its first character names the
                // volume to watch.
                drives.Add(_cbxBurners.Text[0]);
                _devmon.Drives = drives;
            }
        }
        #endregion

        /// <summary>
        /// Response from the device monitor
        /// </summary>
        private void DeviceEventAction(IList<char> drives, DeviceEventBroadcast eventType)
        {
            // Events whose drive list is any IList other than List<char> are ignored.
            if (!(drives is List<char>))
                return;

            RefreshBurners();
        }

        /// <summary>
        /// Select the slowest burn speed
        /// </summary>
        private void SetMinimumSpeed()
        {
            // Any other data source, or an empty list, leaves the speed selection unchanged.
            var desc = _cbxSpeed.DataSource as IList<KeyValuePair<IMAPI2.Interop.IWriteSpeedDescriptor, string>>;

            if (desc == null || desc.Count < 1)
                return;

            // Linear scan for the smallest WriteSpeed; ties keep the earlier entry, so speeds 8,
            // 4, 4 select the first 4.
            var item = desc[0];
            foreach (var pair in desc)
            {
                if (pair.Key.WriteSpeed < item.Key.WriteSpeed)
                    item = pair;   
            }

            _cbxSpeed.SelectedItem = item;
        }

        #region Background Burn Operation

        /// <summary>
        /// Runs on the worker thread; options arrive in the order built by BurnISOtoDiscCopy:
        /// recorder ID, close media, speed, eject.
        /// </summary>
        private void backgroundWorkerBurn_DoWork(object sender, DoWorkEventArgs e)
        {
            System.Runtime.InteropServices.ComTypes.IStream inputFileStream = null;

            try
            {
                _busy = true;

                var options = e.Argument as object[];

                // The stream is released in finally on every path, including a failed write.
                inputFileStream = ImageRepository.LoadCOMStream(_lblFileImage.Text);
                var burnHelper = new BurnHelper(_backgroundWorkerBurn);
                // The value returned by WriteStream becomes the worker result on success.
                e.Result = burnHelper.WriteStream(inputFileStream,
                    options[0] as string,
                    "IMAPI2",
                    Convert.ToBoolean(options[1]),
                    Convert.ToInt32(options[2]),
                    Convert.ToBoolean(options[3]));
            }
            // We catch this for when CloseMedia is not called
            // The drive is already closed so the operation cannot
            // be canceled, so we just throw a 1
            catch (Exception)
            {
                // On any failure, a pending cancellation turns it into a cancelled run with result
                // 1; otherwise it is rethrown and arrives in RunWorkerCompleted as e.Error.
                e.Result = -1;
                if (_backgroundWorkerBurn.CancellationPending)
                {
                    e.Result = 1;
                    e.Cancel = true;
                }
                else
                    throw;
            }
            finally
            {
                if (inputFileStream != null)
                    Marshal.FinalReleaseComObject(inputFileStream);
            }
        }

        private void backgroundWorkerBurn_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressPercentage must stay within 0 to Maximum, which InitBurnTabPage sets to 100.
            _progBar.Value = e.ProgressPercentage;
            _lblUpdate.Text = e.UserState as string;
        }

        private void backgroundWorkerBurn_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _tm.Stop();
            m_isBurning = false;

            // The error box shows the last status text reported, not the exception message.
            if (e.Error != null)
            {
                MessageBox.Show(_lblUpdate.Text,
                    EZBurner.Properties.Settings.Default.AppTitleBar,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            else
            {
                // A cancelled run has no Error, so it also takes this branch and sets the flag.
                EZBurner.Properties.Settings.Default.b_Copy = true; //设置刻录完成（拷贝模式）
                EZBurner.Properties.Settings.Default.Save(); //设置保存
                string sLanguage = EZBurner.Properties.Settings.Default.sLanguage; //加载语言
                string applicationPath = System.IO.Directory.GetCurrentDirectory();
                applicationPath += @"\" + @"lang.ini";
                string sMessage = READ_VALUE(sLanguage, "IDD_SUCCESS", applicationPath, "-1");
                MessageBox.Show(sMessage,
                    EZBurner.Properties.Settings.Default.AppTitleBar,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }

            // m_isBurning is already false here, so FormClosing lets this close through.
            Close();
        }

        /// <summary>
        /// Sets every top-level control to the given state, but keeps the progress bar and status
        /// label enabled so progress stays readable.
        /// </summary>
        private void UpdateUI(bool enable)
        {
            foreach (Control item in Controls)
            {
                item.Enabled = enable;
                if (item.Handle == _progBar.Handle)
                {
                    item.Enabled = true;
                }
                if (item.Handle == _lblUpdate.Handle)
                {
                    item.Enabled = true;
                }
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Updates the burner UI combo boxes
        /// </summary>
        private void RefreshBurners()
        {
            // Does nothing until the burner list is bound.
            if (_cbxBurners.DataSource != null)
            {
                try
                {
                    _lblUpdate.Text = BurnHelper.GetMediaStateDescription(CrtRecorder);
                    // Clearing bindings and re-setting the members before the new DataSource makes
                    // the list show each pair's text and bind its descriptor.
                    _cbxSpeed.DataBindings.Clear();

                    _cbxSpeed.DisplayMember = "Value";
                    _cbxSpeed.ValueMember = "Key";
                    _cbxSpeed.DataSource = BurnHelper.GetSpeedDescriptors(CrtRecorder);
                }
                catch
                {
                    // Any failure, such as no disc in the drive, empties the speed list and shows
                    // a fixed English message.
                    _cbxSpeed.DataSource = null;
                    _lblUpdate.Text = "No Media or not supported.";
                }
            }
        }

        private void Init_cbxBurners()
        {
            //initialize the burn tab page
            InitBurnTabPage();
        }

        /// <summary>
        /// Initializes the burn tab page
        /// </summary>
        private void InitBurnTabPage()
        {
            var drives = new List<char>(1);
            try
            {
                // Pumps pending messages so the form can paint before recorder enumeration blocks.
                System.Windows.Forms.Application.DoEvents();
                if (this._cbxBurners.DataSource == null)
                {
                    this._cbxBurners.DataSource = BurnHelper.RecordersInfo;

                    // With no recorders, every control except the status label is disabled.
                    if (_cbxBurners.DataSource == null)
                    {
                        foreach (Control item in Controls)
                        {
                            if (item.Handle == _lblUpdate.Handle)
                            {
                                item.Enabled = true;
                            }
                            else
                            {
                                item.Enabled = false;
                            }
                        }
                    }
                }


                // Updates the recorders
                if (_cbxBurners.DataSource != null)
                    RefreshBurners();

                SetMinimumSpeed();

                //自动选中刻录设备
                int index = 0;
                // Example: for "D:\s ..." IndexOf gives 1, so Substring(0, 1) is "D"; an item
                // without ":\" makes Substring throw, which the catch below handles.
                foreach (object item in _cbxBurners.Items)
                {
                    String value = item.ToString(); //D:\s [SPTD] Hitachi-LG Data Storage Inc. GH50N EL04
                    int StrStart = value.IndexOf(":\\");
                    if (value.Substring(StrStart - 1, 1) == s_Drive_Letter)
                    {
                        break;
                    }
                    index++;
                }

                // Setting the index raises SelectedIndexChanged, which refreshes the speeds and
                // retargets any existing monitor.
                _cbxBurners.SelectedIndex = index;
                // The rebound list starts at its first speed, so the slowest is picked again.
                SetMinimumSpeed();

            }
            catch (Exception ex)
            {
                // Any failure unbinds the burner list, so no drive is monitored; the burn attempt
                // below still runs.
                this._cbxBurners.DataSource = null;
                Console.WriteLine(ex.Message);                
            }
            finally
            {
                // Runs on every path: the bar becomes a percentage scale and the media status text
                // written by RefreshBurners is cleared.
                _progBar.Maximum = 100;
                _lblUpdate.Text = string.Empty;
            }

            if (_cbxBurners.DataSource != null)
                drives.Add(_cbxBurners.Text[0]);

            // start monitoring devices
            if (_devmon == null && drives.Count > 0)
            {
                // Watches only the selected drive's volume; later burner changes update its Drives
                // list instead of creating another monitor.
                _devmon = new DeviceMonitor(this, VolumeFlags.NONE, DeviceType.Volume, drives);
                _devmon.DeviceAction += new DeviceMonitor.DeviceEventHandler(DeviceEventAction);
                _progBar.Value = 0;
            }

            // The burn starts straight from Load, with no user action.
            BurnISOtoDiscCopy();
        }
        #endregion

        #region BurnTab

        private void _btnSelectImage_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = "iso files|*.iso|mdf files|*.mdf|bwt files|*.bwt|All files|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    _lblFileImage.Text = dlg.FileName;
                }
            }
        }

        /// <summary>
        /// Requires writable media, then blank media; either failure shows a localized message and
        /// closes the form, while blank media starts the worker with the options DoWork expects.
        /// </summary>
        private void BurnISOtoDiscCopy()
        {
            try
            {
                // validate the recorder has an associated media
                if (BurnHelper.CanWriteMedia(CrtRecorder) == false)
                {
                    string sLanguage = EZBurner.Properties.Settings.Default.sLanguage; //加载语言
                    string applicationPath = System.IO.Directory.GetCurrentDirectory();
                    applicationPath += @"\" + @"lang.ini";
                    string sMessage = READ_VALUE(sLanguage, "IDD_MSGBOX_0013", applicationPath, "-1");
                    MessageBox.Show(sMessage, EZBurner.Properties.Settings.Default.AppTitleBar, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Close();
                    return;
                }
                // We need at least one blank media to write too
                if (BurnHelper.IsMediaBlank(CrtRecorder))
                {
                    m_isBurning = true;
                    // A null selection throws here, after the flag is set, so the catch reports it
                    // as a failed start.
                    string recorderUniqueID = (_cbxBurners.SelectedValue as IMAPI2.Interop.IDiscRecorder2).ActiveDiscRecorder;

                    // The speed combo's text must be a plain integer; any other text throws a
                    // FormatException that the catch reports as an error.
                    var options = new object[]
					{
						recorderUniqueID,
						_ckbCloseMedia.Checked,
						Convert.ToInt32(_cbxSpeed.Text),
						_ckbEject.Checked
					};

                    _tm.Reset();
                    _tm.Start();
                    // Throws if the worker is already busy; the flag set above makes the catch
                    // report that too.
                    _backgroundWorkerBurn.RunWorkerAsync(options);
                }
                else
                {
                    string sLanguage = EZBurner.Properties.Settings.Default.sLanguage; //加载语言
                    string applicationPath = System.IO.Directory.GetCurrentDirectory();
                    applicationPath += @"\" + @"lang.ini";
                    string sMessage = READ_VALUE(sLanguage, "IDD_MSGBOX_0014", applicationPath, "-1");
                    MessageBox.Show(sMessage, EZBurner.Properties.Settings.Default.AppTitleBar, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Close();
                }
            }
            catch
            {
                // A burn that fails to start once the flag is set clears it, so the dialog can
                // close, and is reported as failed.
                if (m_isBurning)
                {
                    m_isBurning = false;
                    string sLanguage = EZBurner.Properties.Settings.Default.sLanguage; //加载语言
                    string applicationPath = System.IO.Directory.GetCurrentDirectory();
                    applicationPath += @"\" + @"lang.ini";
                    string sMessage = READ_VALUE(sLanguage, "IDD_ERROR", applicationPath, "-1");
                    MessageBox.Show(sMessage, EZBurner.Properties.Settings.Default.AppTitleBar, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        #endregion

    }
}
