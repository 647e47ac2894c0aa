/*
 * Lets the user pick a disc recorder, a write speed and an image file, then writes that image to
 * blank media on a BackgroundWorker while a progress bar and status label follow it. Load runs
 * SetLang first, then fills the recorder list; InitBurnTabPage binds recorders, fills the speed
 * list, selects the slowest speed and starts a DeviceMonitor for the chosen drive. The burn button
 * packs the recorder id, close-media flag, speed and eject flag into an object array, and DoWork
 * unpacks them by position. Progress and completion handlers run on the UI thread, and completion
 * always closes the form. The _isBurning flag blocks closing while a write runs, and every
 * user-visible string comes from lang.ini through READ_VALUE.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EZBurner.Properties;
using IMAPI2.Interop;
namespace BurnMedia
{
    public class FormBurnISOtoDisk : Form
    {
        /// <summary>
        /// Set true inside DoWork and false in RunWorkerCompleted; FormClosing, the close button
        /// and the burn button all read it.
        /// </summary>
        private bool _isBurning;

        /// <summary>
        /// Created at most once, and only when a drive letter is known; later burner changes only
        /// retarget its Drives list.
        /// </summary>
        private DeviceMonitor _devmon;

        /// <summary>
        /// Reset and started when a burn is launched, stopped when the worker completes.
        /// </summary>
        private readonly Stopwatch _tm = new Stopwatch();

        private IContainer components;

        private Label _lblBurner;

        private ComboBox _cbxBurners;

        private Label _lblSpeed;

        private ComboBox _cbxSpeed;

        private Button _btnSelectImage;

        private CheckBox _ckbCloseMedia;

        private CheckBox _ckbEject;

        private Label _lblFileImage;

        private ProgressBar _progBar;

        private Label _lblUpdate;

        private Button _btnBurn;

        private BackgroundWorker _backgroundWorkerBurn;

        private Button _btnClose;

        /// <summary>
        /// Null when nothing is selected or the bound value is not an IDiscRecorder2.
        /// </summary>
        public IDiscRecorder2 CrtRecorder
        {
            get
            {
                return _cbxBurners.SelectedValue as IDiscRecorder2;
            }
        }

        public FormBurnISOtoDisk()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancels the close and shows a localized notice while a write is still running.
        /// </summary>
        private void FormBurnISOtoDisk_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_isBurning)
            {
                string LangPath = Settings.Default.sLanguage;
                string path = System.IO.Directory.GetCurrentDirectory();
                path += "\\lang.ini";
                MessageBox.Show(READ_VALUE(LangPath, "IDD_MSGBOX_0010", path,"-1"), Settings.Default.AppTitleBar, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Scans the INI text line by line and returns the value of the first matching KEY inside
        /// section [SECTION]. Given "[EN]" followed by "IDD_BURN=Burn", SECTION "EN" and KEY
        /// "IDD_BURN" return "Burn". No whitespace is trimmed, so "IDD_BURN = Burn" does not match.
        /// A matching key line with no '=' gives DEFAULT_VALUE, as does no match at all.
        /// </summary>
        public string READ_VALUE(string SECTION, string KEY, string PATH, string DEFAULT_VALUE = "")
        {
            // The file is read again on every call, and a missing file throws from here.
            string[] INI_LINES = System.IO.File.ReadAllLines(PATH);

            string crtSection = "";
            foreach (var line in INI_LINES)
            {

                // Any bracketed line switches the current section, so later keys belong to it
                // until the next header.
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    crtSection = line;
                }
                else if (crtSection.Equals(string.Format("[{0}]", SECTION)))
                {
                    // Splitting at the first '=' only keeps any further '=' characters inside the
                    // value.
                    var keyValue = line.Split(new char[] { '=' }, 2);
                    if (keyValue.Length >= 1 && keyValue[0] == KEY)
                    {
                        return keyValue.Length < 2 ? DEFAULT_VALUE : keyValue[1];
                    }
                }
            }
            return DEFAULT_VALUE;
        }

        /// <summary>
        /// The language setting names the INI section. Any missing key shows "-1" as the control
        /// text.
        /// </summary>
        private void SetLang()
        {
            string LangPath = Settings.Default.sLanguage;

            string path = System.IO.Directory.GetCurrentDirectory();
            path += "\\lang.ini";

            string result = READ_VALUE(LangPath, "IDD_BURN_VIDEO_010", path, "-1");
            this._lblBurner.Text = result;

            result = READ_VALUE(LangPath, "IDD_BURN_VIDEO_020", path, "-1");
            this._lblSpeed.Text = result;

            result = READ_VALUE(LangPath, "IDD_BURN", path, "-1");
            this._btnBurn.Text = result;

            result = READ_VALUE(LangPath, "IDD_EJECT_WHEN_FINISHED", path, "-1");
            this._ckbEject.Text = result;

            result = READ_VALUE(LangPath, "IDD_BURN_VIDEO_030", path, "-1");
            this._ckbCloseMedia.Text = result;

            result = READ_VALUE(LangPath, "IDD_CHOOSE", path, "-1");
            this._btnSelectImage.Text = result;




            // The title reuses the burn text with " ISO" appended.
            result = READ_VALUE(LangPath, "IDD_BURN", path, "-1") + " " + "ISO";
            this.Text = result;

            result = READ_VALUE(LangPath, "IDD_TMP0060", path, "-1");
            this._btnClose.Text = result;



        }

        /// <summary>
        /// SetLang must run before the labels are cleared and the recorders are queried, so error
        /// prompts and captions are already localized.
        /// </summary>
        private void FormBurnISOtoDisk_Load(object sender, System.EventArgs e)
        {
            SetLang();

            try
            {
                // Clears the designer placeholder text before anything else writes to these
                // labels.
                _lblUpdate.Text = _lblFileImage.Text = string.Empty;

                BurnHelper.GetMediaTypes();

                // Index 0 is the program path, so index 1 is the first real argument; an existing
                // file there is preselected as the image.
                string[] commandLineArgs = System.Environment.GetCommandLineArgs();
                if (commandLineArgs.Length > 1 && System.IO.File.Exists(commandLineArgs[1]))
                {
                    _lblFileImage.Text = commandLineArgs[1];
                }
            }
            catch (System.TypeInitializationException ex)
            {
                // A COM failure from a type initializer arrives wrapped, so its inner exception
                // goes to the same check as a direct COMException.
                if (ex.InnerException != null && ex.InnerException is System.Runtime.InteropServices.COMException)
                {
                    this.CheckForIMAPI(ex.InnerException as System.Runtime.InteropServices.COMException);
                }
            }
            catch (System.Runtime.InteropServices.COMException exception)
            {
                this.CheckForIMAPI(exception);
            }
            catch (System.Exception)
            {
                // Every other exception propagates out of Load unchanged.
                throw;
            }
            // Reached after a handled COM failure as well, so the recorder list is still
            // attempted.
            Init_cbxBurners();
        }

        /// <summary>
        /// Acts on one specific error code only; every other COM error is dropped without a
        /// message.
        /// </summary>
        private void CheckForIMAPI(COMException ex)
        {
            if (ex.ErrorCode == -2147221164)
            {

                string LangPath = Settings.Default.sLanguage;

                string path = System.IO.Directory.GetCurrentDirectory();
                path += "\\lang.ini";
                string msg = READ_VALUE(LangPath, "IDD_MSGBOX_0012", path, "-1");

                // Yes starts an external process with a help page address; the form closes
                // whichever button is chosen.
                if (System.Windows.Forms.MessageBox.Show(this, msg, "Error",
                    System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation)
                        == System.Windows.Forms.DialogResult.Yes)
                {
                    System.Diagnostics.Process.Start("Iexplore.exe", "http://support.microsoft.com/kb/KB932716");
                }
                this.Close();
            }
        }

        /// <summary>
        /// Refreshes the media text and speed list for the new recorder, then retargets the device
        /// monitor before re-checking whether burning is possible.
        /// </summary>
        private void _cbxBurners_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.RefreshBurners();
            if (_devmon != null)
            {
                System.Collections.Generic.List<char> drives = new List<char>(1);
                // The first character of the displayed recorder text is taken as the drive letter
                // to watch.
                drives.Add(_cbxBurners.Text[0]);
                _devmon.Drives = drives;
            }
            _btnBurn.Enabled = BurnHelper.CanWriteMedia(this.CrtRecorder);
        }

        /// <summary>
        /// Arrival re-checks writability, complete removal disables burning, and every event ends
        /// with a refresh of media text and speeds.
        /// </summary>
        private void DeviceEventAction(IList<char> drives, DeviceEventBroadcast eventType)
        {
            if (!(drives is List<char>))
                return;
            switch (eventType)
            {
                case DeviceEventBroadcast.DBT_DEVICEARRIVAL:
                    _btnBurn.Enabled = BurnHelper.CanWriteMedia(this.CrtRecorder);
                    break;
                case DeviceEventBroadcast.DBT_DEVICEREMOVECOMPLETE:
                    _btnBurn.Enabled = false;
                    break;
            }
            this.RefreshBurners();
        }

        /// <summary>
        /// Selects the entry with the lowest WriteSpeed. Because the comparison is strict, the
        /// first of equal speeds wins: speeds 8, 4, 4 select the first 4. An empty or unbound list
        /// leaves the selection alone.
        /// </summary>
        private void SetMinimumSpeed()
        {
            IList<KeyValuePair<IWriteSpeedDescriptor, string>> speeds = _cbxSpeed.DataSource as IList<KeyValuePair<IWriteSpeedDescriptor, string>>;
            if (speeds == null || speeds.Count == 0)
                return;

            KeyValuePair<IWriteSpeedDescriptor, string> slowest = speeds[0];
            foreach (KeyValuePair<IWriteSpeedDescriptor, string> kvp in speeds)
            {
                if (kvp.Key.WriteSpeed < slowest.Key.WriteSpeed)
                    slowest = kvp;
            }
            _cbxSpeed.SelectedItem = slowest;
        }

        /// <summary>
        /// Runs on the worker thread. The opts positions must match the array built in
        /// _btnBurn_Click: recorder id, close media, speed, eject.
        /// </summary>
        private void backgroundWorkerBurn_DoWork(object sender, DoWorkEventArgs e)
        {
            System.Runtime.InteropServices.ComTypes.IStream stream = null;
            try
            {
                this._isBurning = true;
                object[] opts = e.Argument as object[];

                stream = ImageRepository.LoadCOMStream(_lblFileImage.Text);
                BurnHelper bh = new BurnHelper(this._backgroundWorkerBurn);
                e.Result = bh.WriteStream(stream,
                    opts[0] as string,
                    "IMAPI2",
                    Convert.ToBoolean(opts[1]),
                    Convert.ToInt32(opts[2]),
                    Convert.ToBoolean(opts[3]));
            }
            catch (System.Exception)
            {
                e.Result = -1;
                // A failure during a requested cancellation is reported as cancelled with result
                // 1; any other failure is rethrown and reaches RunWorkerCompleted as e.Error.
                if (this._backgroundWorkerBurn.CancellationPending)
                {
                    e.Result = 1;
                    e.Cancel = true;
                }
                else
                    throw;
            }
            finally
            {
                // The COM stream is released whether the write succeeded, was cancelled or threw.
                if (stream != null)
                    Marshal.FinalReleaseComObject(stream);
            }
        }

        private void backgroundWorkerBurn_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressPercentage must lie between 0 and the bar's Maximum, which InitBurnTabPage
            // sets to 100.
            _progBar.Value = e.ProgressPercentage;
            _lblUpdate.Text = e.UserState as string;
        }

        private void backgroundWorkerBurn_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _tm.Stop();
            this._isBurning = false;
            // Only a result of 0 counts as success. A failed worker, or any other value, shows the
            // error text, and the form closes either way.
            if (e.Error == null && (int)e.Result == 0)
            {

                // Only a successful burn sets and saves this flag.
                Settings.Default.b_Burn_ISO = true;
                Settings.Default.Save();
                string LangPath = Settings.Default.sLanguage;

                string path = System.IO.Directory.GetCurrentDirectory();
                path += "\\lang.ini";
                MessageBox.Show(READ_VALUE(LangPath, "IDD_SUCCESS", path, "-1"), Settings.Default.AppTitleBar, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);


            }
            else
            {
                string LangPath = Settings.Default.sLanguage;

                string path = System.IO.Directory.GetCurrentDirectory();
                path += "\\lang.ini";
                MessageBox.Show(READ_VALUE(LangPath, "IDD_ERROR", path, "-1"), Settings.Default.AppTitleBar, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            this.Close();
        }

        /// <summary>
        /// Enables or disables every top-level control, but the progress bar and status label stay
        /// enabled in both cases; the burn button is also hidden while disabled.
        /// </summary>
        private void UpdateUI(bool enable)
        {
            foreach (Control c in this.Controls)
            {
                c.Enabled = enable;
                if (c.Handle == _progBar.Handle)
                    c.Enabled = true;
                if (c.Handle == _lblUpdate.Handle)
                    c.Enabled = true;
            }
            _btnBurn.Visible = enable;
        }

        /// <summary>
        /// Does nothing until recorders are bound. Any failure reading media state or speeds clears
        /// the speed list and shows a fixed English message.
        /// </summary>
        private void RefreshBurners()
        {
            if (_cbxBurners.DataSource != null)
            {
                try
                {
                    _lblUpdate.Text = BurnHelper.GetMediaStateDescription(this.CrtRecorder);
                    // Binding members are set before DataSource so the new list displays Value and
                    // selects by Key.
                    _cbxSpeed.DataBindings.Clear();
                    _cbxSpeed.DisplayMember = "Value";
                    _cbxSpeed.ValueMember = "Key";
                    _cbxSpeed.DataSource = BurnHelper.GetSpeedDescriptors(this.CrtRecorder);
                }
                catch
                {
                    _cbxSpeed.DataSource = null;
                    _lblUpdate.Text = "No Media or not supported.";
                }
            }
        }

        private void Init_cbxBurners()
        {
            this.InitBurnTabPage();
        }

        /// <summary>
        /// Binds the recorder list only once. If no recorders come back, every control except the
        /// status label is disabled.
        /// </summary>
        private void InitBurnTabPage()
        {
            System.Collections.Generic.List<char> drives = new List<char>(1);
            try
            {
                // Pending window messages are processed before the recorder query.
                Application.DoEvents();
                if (_cbxBurners.DataSource == null)
                {
                    _cbxBurners.DataSource = BurnHelper.RecordersInfo;
                    if (_cbxBurners.DataSource == null)
                    {
                        foreach (Control c in this.Controls)
                        {
                            if (c.Handle == _lblUpdate.Handle)
                                c.Enabled = true;
                            else
                                c.Enabled = false;
                        }
                    }
                }
                if (_cbxBurners.DataSource != null)
                {
                    this.RefreshBurners();
                }
                // Runs even when no recorders are bound; SetMinimumSpeed then returns early.
                this.SetMinimumSpeed();
                _btnBurn.Enabled = (_cbxBurners.DataSource != null && BurnHelper.CanWriteMedia(this.CrtRecorder));
            }
            catch (System.Exception ex)
            {
                // Any failure leaves the form with no recorder list and burning disabled.
                _cbxBurners.DataSource = null;
                _btnBurn.Enabled = false;

                System.Console.WriteLine(ex.Message);
            }
            finally
            {
                // The maximum is reset to 100 to match percentage progress, and the status text,
                // including any media description from RefreshBurners, is cleared.
                _progBar.Maximum = 100;
                _lblUpdate.Text = string.Empty;
            }
            if (_cbxBurners.DataSource != null)
            {
                drives.Add(_cbxBurners.Text[0]);
            }
            // Created only once and only when a drive letter was found, so the form starts without
            // a monitor when there is no recorder.
            if (_devmon == null && drives.Count > 0)
            {
                _devmon = new DeviceMonitor(this, VolumeFlags.Volume_PhysicalMedia, DeviceType.Volume, drives);
                _devmon.DeviceAction += DeviceEventAction;

                _progBar.Value = 0;
            }
        }

        /// <summary>
        /// Cancelling the dialog keeps the previously chosen path.
        /// </summary>
        private void _btnSelectImage_Click(object sender, System.EventArgs e)
        {
            using (System.Windows.Forms.OpenFileDialog dlgOpen = new OpenFileDialog())
            {
                dlgOpen.Filter = "iso files|*.iso|mdf files|*.mdf|bwt files|*.bwt|All files|*.*";
                if (dlgOpen.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    _lblFileImage.Text = dlgOpen.FileName;
                }
            }
        }

        /// <summary>
        /// Ignored while a burn runs. Only blank, writable media with a chosen image starts the
        /// worker; if no image is chosen, the user can pick one, but must click again to burn.
        /// </summary>
        private void _btnBurn_Click(object sender, EventArgs e)
        {
            if (!_isBurning)
            {
                try
                {
                    if (!BurnHelper.CanWriteMedia(this.CrtRecorder))
                    {
                        _btnBurn.Enabled = false;
                        return;
                    }

                    if (BurnHelper.IsMediaBlank(this.CrtRecorder))
                    {
                        if (string.IsNullOrEmpty(_lblFileImage.Text))
                        {

                            string LangPath = Settings.Default.sLanguage;

                            string path = System.IO.Directory.GetCurrentDirectory();
                            path += "\\lang.ini";
                            string msg = READ_VALUE(LangPath, "IDD_MSGBOX_0015", path, "-1");


                            if (MessageBox.Show(this, msg,
                                "no Image", MessageBoxButtons.OKCancel) == DialogResult.OK)
                            {
                                using (System.Windows.Forms.OpenFileDialog dlgOpen = new System.Windows.Forms.OpenFileDialog())
                                {
                                    dlgOpen.Filter = "iso files|*.iso|mdf files|*.mdf|bwt files|*.bwt|All files|*.*";
                                    if (dlgOpen.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                                    {
                                        _lblFileImage.Text = dlgOpen.FileName;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Locks the form for the duration of the burn; the button is
                            // re-enabled but stays hidden from UpdateUI(false).
                            this.UpdateUI(false);
                            _btnBurn.Enabled = true;
                            _btnBurn.UseWaitCursor = false;
                            string recorderUniqueID = (_cbxBurners.SelectedValue as IDiscRecorder2).ActiveDiscRecorder;
                            // The speed is parsed from the combo text, so a non-numeric entry
                            // throws here and lands in the catch below.
                            object arguments = new object[] {
                                        recorderUniqueID,
                                        _ckbCloseMedia.Checked,
                                        Convert.ToInt32(_cbxSpeed.Text),
                                        _ckbEject.Checked
                                    };
                            this._tm.Reset();
                            this._tm.Start();
                            // UI-thread state is captured in the arguments before the worker
                            // starts.
                            _backgroundWorkerBurn.RunWorkerAsync(arguments);
                        }
                    }
                    else
                    {

                        string LangPath = Settings.Default.sLanguage;

                        string path = System.IO.Directory.GetCurrentDirectory();
                        path += "\\lang.ini";
                        string msg = READ_VALUE(LangPath, "IDD_MSGBOX_0016", path, "-1");
                        MessageBox.Show(this, msg, Settings.Default.AppTitleBar);
                        // Burning stays disabled for non-blank media until a device event or
                        // recorder change re-checks it.
                        _btnBurn.Enabled = false;
                    }
                }
                catch
                {
                    // A burn that cannot start is reported as failed, and the controls come back.
                    this.UpdateUI(true);
                    string LangPath = Settings.Default.sLanguage;
                    string path = System.IO.Directory.GetCurrentDirectory();
                    path += "\\lang.ini";
                    MessageBox.Show(READ_VALUE(LangPath, "IDD_ERROR", path, "-1"), Settings.Default.AppTitleBar, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Ignored while a burn runs, matching the guard in FormClosing.
        /// </summary>
        private void _btnClose_Click(object sender, EventArgs e)
        {
            if (!_isBurning)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Disposes designer components before the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The progress maximum of 200 set here is replaced by 100 in
        /// InitBurnTabPage. The worker supports progress and cancellation, and the "xxx" label
        /// texts are cleared in Load.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBurnISOtoDisk));
            this._lblBurner = new System.Windows.Forms.Label();
            this._cbxBurners = new System.Windows.Forms.ComboBox();
            this._lblSpeed = new System.Windows.Forms.Label();
            this._cbxSpeed = new System.Windows.Forms.ComboBox();
            this._btnSelectImage = new System.Windows.Forms.Button();
            this._ckbCloseMedia = new System.Windows.Forms.CheckBox();
            this._ckbEject = new System.Windows.Forms.CheckBox();
            this._lblFileImage = new System.Windows.Forms.Label();
            this._progBar = new System.Windows.Forms.ProgressBar();
            this._lblUpdate = new System.Windows.Forms.Label();
            this._btnBurn = new System.Windows.Forms.Button();
            this._backgroundWorkerBurn = new System.ComponentModel.BackgroundWorker();
            this._btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _lblBurner
            // 
            this._lblBurner.AutoSize = true;
            this._lblBurner.BackColor = System.Drawing.Color.Transparent;
            this._lblBurner.Location = new System.Drawing.Point(19, 16);
            this._lblBurner.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblBurner.Name = "_lblBurner";
            this._lblBurner.Size = new System.Drawing.Size(54, 14);
            this._lblBurner.TabIndex = 34;
            this._lblBurner.Text = "Burner:";
            // 
            // _cbxBurners
            // 
            this._cbxBurners.DisplayMember = "Value";
            this._cbxBurners.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbxBurners.FormattingEnabled = true;
            this._cbxBurners.Location = new System.Drawing.Point(133, 13);
            this._cbxBurners.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._cbxBurners.Name = "_cbxBurners";
            this._cbxBurners.Size = new System.Drawing.Size(219, 22);
            this._cbxBurners.TabIndex = 35;
            this._cbxBurners.ValueMember = "Key";
            this._cbxBurners.SelectedIndexChanged += new System.EventHandler(this._cbxBurners_SelectedIndexChanged);
            // 
            // _lblSpeed
            // 
            this._lblSpeed.AutoSize = true;
            this._lblSpeed.BackColor = System.Drawing.Color.Transparent;
            this._lblSpeed.Location = new System.Drawing.Point(19, 56);
            this._lblSpeed.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblSpeed.Name = "_lblSpeed";
            this._lblSpeed.Size = new System.Drawing.Size(52, 14);
            this._lblSpeed.TabIndex = 36;
            this._lblSpeed.Text = "Speed:";
            // 
            // _cbxSpeed
            // 
            this._cbxSpeed.DisplayMember = "Value";
            this._cbxSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbxSpeed.FormattingEnabled = true;
            this._cbxSpeed.Location = new System.Drawing.Point(133, 53);
            this._cbxSpeed.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._cbxSpeed.Name = "_cbxSpeed";
            this._cbxSpeed.Size = new System.Drawing.Size(175, 22);
            this._cbxSpeed.TabIndex = 37;
            this._cbxSpeed.ValueMember = "Key";
            // 
            // _btnSelectImage
            // 
            this._btnSelectImage.Location = new System.Drawing.Point(23, 98);
            this._btnSelectImage.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._btnSelectImage.Name = "_btnSelectImage";
            this._btnSelectImage.Size = new System.Drawing.Size(109, 25);
            this._btnSelectImage.TabIndex = 40;
            this._btnSelectImage.Text = "Select &Image";
            this._btnSelectImage.UseVisualStyleBackColor = true;
            this._btnSelectImage.Click += new System.EventHandler(this._btnSelectImage_Click);
            // 
            // _ckbCloseMedia
            // 
            this._ckbCloseMedia.AutoSize = true;
            this._ckbCloseMedia.BackColor = System.Drawing.Color.Transparent;
            this._ckbCloseMedia.Checked = true;
            this._ckbCloseMedia.CheckState = System.Windows.Forms.CheckState.Checked;
            this._ckbCloseMedia.Location = new System.Drawing.Point(529, 57);
            this._ckbCloseMedia.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._ckbCloseMedia.Name = "_ckbCloseMedia";
            this._ckbCloseMedia.Size = new System.Drawing.Size(103, 18);
            this._ckbCloseMedia.TabIndex = 44;
            this._ckbCloseMedia.Text = "Close media";
            this._ckbCloseMedia.UseVisualStyleBackColor = false;
            // 
            // _ckbEject
            // 
            this._ckbEject.AutoSize = true;
            this._ckbEject.BackColor = System.Drawing.Color.Transparent;
            this._ckbEject.Checked = true;
            this._ckbEject.CheckState = System.Windows.Forms.CheckState.Checked;
            this._ckbEject.Location = new System.Drawing.Point(529, 13);
            this._ckbEject.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._ckbEject.Name = "_ckbEject";
            this._ckbEject.Size = new System.Drawing.Size(132, 18);
            this._ckbEject.TabIndex = 43;
            this._ckbEject.Text = "Eject when done";
            this._ckbEject.UseVisualStyleBackColor = false;
            // 
            // _lblFileImage
            // 
            this._lblFileImage.AutoSize = true;
            this._lblFileImage.BackColor = System.Drawing.Color.Transparent;
            this._lblFileImage.Location = new System.Drawing.Point(140, 103);
            this._lblFileImage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblFileImage.Name = "_lblFileImage";
            this._lblFileImage.Size = new System.Drawing.Size(28, 14);
            this._lblFileImage.TabIndex = 45;
            this._lblFileImage.Text = "xxx";
            // 
            // _progBar
            // 
            this._progBar.Location = new System.Drawing.Point(16, 169);
            this._progBar.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._progBar.Maximum = 200;
            this._progBar.Name = "_progBar";
            this._progBar.Size = new System.Drawing.Size(680, 25);
            this._progBar.Step = 1;
            this._progBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this._progBar.TabIndex = 46;
            // 
            // _lblUpdate
            // 
            this._lblUpdate.AutoSize = true;
            this._lblUpdate.BackColor = System.Drawing.Color.Transparent;
            this._lblUpdate.Location = new System.Drawing.Point(19, 200);
            this._lblUpdate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblUpdate.Name = "_lblUpdate";
            this._lblUpdate.Size = new System.Drawing.Size(28, 14);
            this._lblUpdate.TabIndex = 47;
            this._lblUpdate.Text = "xxx";
            // 
            // _btnBurn
            // 
            this._btnBurn.Location = new System.Drawing.Point(309, 138);
            this._btnBurn.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._btnBurn.Name = "_btnBurn";
            this._btnBurn.Size = new System.Drawing.Size(100, 25);
            this._btnBurn.TabIndex = 48;
            this._btnBurn.Text = "&Burn Image";
            this._btnBurn.UseVisualStyleBackColor = true;
            this._btnBurn.Click += new System.EventHandler(this._btnBurn_Click);
            // 
            // _backgroundWorkerBurn
            // 
            this._backgroundWorkerBurn.WorkerReportsProgress = true;
            this._backgroundWorkerBurn.WorkerSupportsCancellation = true;
            this._backgroundWorkerBurn.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerBurn_DoWork);
            this._backgroundWorkerBurn.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerBurn_ProgressChanged);
            this._backgroundWorkerBurn.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerBurn_RunWorkerCompleted);
            // 
            // _btnClose
            // 
            this._btnClose.Location = new System.Drawing.Point(621, 226);
            this._btnClose.Name = "_btnClose";
            this._btnClose.Size = new System.Drawing.Size(75, 23);
            this._btnClose.TabIndex = 49;
            this._btnClose.Text = "Close";
            this._btnClose.UseVisualStyleBackColor = true;
            this._btnClose.Click += new System.EventHandler(this._btnClose_Click);
            // 
            // FormBurnISOtoDisk
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::EZBurner.Properties.Resources.gradientinverted;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(717, 261);
            this.Controls.Add(this._btnClose);
            this.Controls.Add(this._btnBurn);
            this.Controls.Add(this._progBar);
            this.Controls.Add(this._lblUpdate);
            this.Controls.Add(this._lblFileImage);
            this.Controls.Add(this._ckbCloseMedia);
            this.Controls.Add(this._ckbEject);
            this.Controls.Add(this._btnSelectImage);
            this.Controls.Add(this._cbxSpeed);
            this.Controls.Add(this._lblSpeed);
            this.Controls.Add(this._lblBurner);
            this.Controls.Add(this._cbxBurners);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormBurnISOtoDisk";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Burn ISO to Disk";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormBurnISOtoDisk_FormClosing);
            this.Load += new System.EventHandler(this.FormBurnISOtoDisk_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
