/*
 * xUnit tests that drive the burn and copy dialogs end to end over the IMAPI2.Interop classes in
 * this document. Each dialog test sets up drives with Stand, scripts the dialog with DialogRun's
 * Then and Until steps, runs it, and then checks the message-box texts in run.Messages, the
 * Settings flags, and the disc and log files the write left behind. One test calls
 * BurnHelper.WriteStream directly with its own BackgroundWorker, and one runs both dialogs in a
 * fresh application domain with IMAPI2_DRIVES unset. Settings.Default is shared between tests, so
 * each test that checks a flag sets it false first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BurnMedia;
using EZBurner.Properties;
using Xunit;

namespace EZBurner.Tests
{
    public class BurnTests
    {
        private const string NoImage = "No image has been chosen yet. Do you want to pick one?";
        private const string Running = "A burn is running. Please wait until it has finished.";
        private const string Success = "The disc was burned successfully.";

        /// <summary>
        /// The items are cast to the pairs GetSpeedDescriptors returns, whose Value is the speed in
        /// sectors per second as text.
        /// </summary>
        private static string SpeedTexts(Form dialog)
        {
            return string.Join(" ", DialogRun.Find<ComboBox>(dialog, "_cbxSpeed").Items.Cast<KeyValuePair<IMAPI2.Interop.IWriteSpeedDescriptor, string>>().Select(kvp => kvp.Value));
        }

        private static string WriteImage(byte[] image)
        {
            string path = Path.Combine(Stand.Root, "image.iso");
            File.WriteAllBytes(path, image);
            return path;
        }

        /// <summary>
        /// Runs the body with the copy dialog's image, ~/EZBurner/Burn/Output.iso, holding the bytes
        /// (none for null), and leaves the folder as it was.
        /// </summary>
        private static void WithCopyImage(byte[] image, Action body)
        {
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "EZBurner");
            string path = Path.Combine(root, "Burn", "Output.iso"), kept = path + ".kept-by-tests";
            // Only a folder this call creates is removed afterwards; an existing EZBurner folder
            // keeps its other contents.
            bool made = !Directory.Exists(root);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // A user's own Output.iso is moved aside here and moved back in the finally block,
            // after the test's copy is deleted.
            if (File.Exists(path))
                File.Move(path, kept);
            try
            {
                if (image != null)
                    File.WriteAllBytes(path, image);
                body();
            }
            finally
            {
                // File.Delete does not throw for a missing file, as when the image was null.
                File.Delete(path);
                if (File.Exists(kept))
                    File.Move(kept, path);
                if (made)
                    Directory.Delete(root, true);
            }
        }

        [Fact]
        public void BurnDialogBurnsAPickedImageToBlankMediaAndRefusesToCloseMeanwhile()
        {
            Stand.Machine('E', new byte[0]);
            // 3 MiB plus 100 bytes is 1537 sectors of 2048 bytes. Write copies it in 32-sector
            // chunks and sleeps 32 × 1000 / 1352 = 23 ms per chunk, about 1.1 s in all, so the
            // Until step can see progress: after the first chunk it is 100 × 32 / 1537 = 2
            // percent.
            byte[] image = Stand.Image(3 * 1024 * 1024 + 100);
            DialogRun run = new DialogRun { Pick = WriteImage(image) };
            Settings.Default.b_Burn_ISO = false;
            run.Then(dialog =>
            {
                Assert.Equal("E:\\ [STANDIN] DVD Writer 1.0", DialogRun.Find<ComboBox>(dialog, "_cbxBurners").Text);
                // 8, 4 and 2 times 676 sectors per second, the list SupportedWriteSpeedDescriptors
                // gives.
                Assert.Equal("5408 2704 1352", SpeedTexts(dialog));
                Assert.Equal("1352", DialogRun.Find<ComboBox>(dialog, "_cbxSpeed").Text);
                DialogRun.Find<CheckBox>(dialog, "_ckbCloseMedia").Checked = false;
                // With no image yet, this click brings up the NoImage question; the next step
                // expects run.Pick in the label afterwards.
                DialogRun.Find<Button>(dialog, "_btnBurn").PerformClick();
            }).Then(dialog =>
            {
                Assert.Equal(run.Pick, DialogRun.Find<Label>(dialog, "_lblFileImage").Text);
                DialogRun.Find<Button>(dialog, "_btnBurn").PerformClick();
            }).Until(dialog => DialogRun.Find<ProgressBar>(dialog, "_progBar").Value > 0).Then(dialog =>
            {
                Assert.StartsWith("Writing data: ", DialogRun.Find<Label>(dialog, "_lblUpdate").Text);
                // Both ways of closing are tried while the burn runs, and the form must stay
                // visible.
                dialog.Close();
                DialogRun.Find<Button>(dialog, "_btnClose").PerformClick();
                Assert.True(dialog.Visible);
            });
            run.Run();

            Assert.Equal(new[] { NoImage, Running, Success }, run.Messages);
            Assert.True(Settings.Default.b_Burn_ISO);
            Assert.Equal(image, File.ReadAllBytes(Stand.Disc('E')));
            // Write appends the speed and close lines, and EjectMedia appends the eject line;
            // close=False follows from the cleared check box.
            Assert.Equal("speed=1352\nclose=False\neject\n", File.ReadAllText(Stand.Disc('E', "log")));
        }

        [Fact]
        public void BurnDialogFollowsTheChosenBurnerAndRefusesMediaItCannotBurn()
        {
            // Going by the assertions, E holds no media, F written media and G blank media. The
            // burner list is in the order E, F, G, because MsftDiscMaster2 sorts the drive folders
            // ordinally.
            Stand.Machine('E', null, 'F', new byte[] { 1 }, 'G', new byte[0]);
            DialogRun run = new DialogRun();
            run.Then(dialog =>
            {
                Assert.False(DialogRun.Find<Button>(dialog, "_btnBurn").Enabled);
                DialogRun.Find<ComboBox>(dialog, "_cbxBurners").SelectedIndex = 1;
                Assert.Equal("DVDPLUSR, not blank", DialogRun.Find<Label>(dialog, "_lblUpdate").Text);
                Assert.True(DialogRun.Find<Button>(dialog, "_btnBurn").Enabled);
                // F's media is not blank, so this click gives the one message the test expects at
                // the end, and the next step finds Burn disabled.
                DialogRun.Find<Button>(dialog, "_btnBurn").PerformClick();
            }).Then(dialog =>
            {
                Assert.False(DialogRun.Find<Button>(dialog, "_btnBurn").Enabled);
                DialogRun.Find<ComboBox>(dialog, "_cbxBurners").SelectedIndex = 0;
                Assert.Equal("No Media or not supported.", DialogRun.Find<Label>(dialog, "_lblUpdate").Text);
                // For E the speed query fails, since MsftDiscFormat2Data throws when there is no
                // disc file, so the list stays empty.
                Assert.Equal("", SpeedTexts(dialog));

                DialogRun.Find<ComboBox>(dialog, "_cbxBurners").SelectedIndex = 2;
                Assert.Equal("DVDPLUSR, blank", DialogRun.Find<Label>(dialog, "_lblUpdate").Text);
                Assert.Equal("5408 2704 1352", SpeedTexts(dialog));
                Assert.True(DialogRun.Find<Button>(dialog, "_btnBurn").Enabled);
                DialogRun.Find<Button>(dialog, "_btnClose").PerformClick();
            });
            run.Run();

            Assert.Equal(new[] { "The media in the drive is not blank. Insert blank media to burn the image." }, run.Messages);
        }

        [Fact]
        public void BurnDialogSaysErrorWhenTheBurnFails()
        {
            Stand.Machine('E', new byte[0]);
            DialogRun run = new DialogRun { Pick = WriteImage(Stand.Image(4096)) };
            Settings.Default.b_Burn_ISO = false;
            run.Then(dialog => DialogRun.Find<Button>(dialog, "_btnBurn").PerformClick()).Then(dialog =>
            {
                // With no speed, as RefreshBurners leaves it when the query fails, the burn cannot
                // start: the user is told, and the controls come back.
                ComboBox speed = DialogRun.Find<ComboBox>(dialog, "_cbxSpeed");
                // In WinForms, setting DataSource to null also clears DisplayMember, so
                // DisplayMember is set again before the list is given back.
                object speeds = speed.DataSource;
                speed.DataSource = null;
                DialogRun.Find<Button>(dialog, "_btnBurn").PerformClick();
                Assert.True(DialogRun.Find<Button>(dialog, "_btnBurn").Visible);
                Assert.True(DialogRun.Find<ComboBox>(dialog, "_cbxBurners").Enabled);
                speed.DisplayMember = "Value";
                speed.DataSource = speeds;
            }).Then(dialog =>
            {
                // With the image gone, ImageRepository.LoadCOMStream throws before anything is
                // written, which gives the second failure.
                File.Delete(run.Pick);
                DialogRun.Find<Button>(dialog, "_btnBurn").PerformClick();
            });
            run.Run();

            Assert.Equal(new[] { NoImage, "The burn failed.", "The burn failed." }, run.Messages);
            Assert.False(Settings.Default.b_Burn_ISO);
            // Neither failed attempt wrote to E's empty disc file.
            Assert.Equal(0, new FileInfo(Stand.Disc('E')).Length);
        }

        [Fact]
        public void CopyDialogBurnsTheCopyImageToTheDriveItIsGivenAtOnce()
        {
            Stand.Machine('E', new byte[] { 1 }, 'F', new byte[0]);
            // 8 MiB is 4096 sectors, that is 128 chunks of 32, each sleeping 23 ms at 1352 sectors
            // per second, about 2.9 s in all.
            byte[] image = Stand.Image(8 * 1024 * 1024);
            DialogRun run = new DialogRun();
            Settings.Default.b_Copy = false;
            run.Until(dialog => DialogRun.Find<ProgressBar>(dialog, "_progBar").Value > 0).Then(dialog =>
            {
                dialog.Close();
                Assert.True(dialog.Visible);
            });
            // These are the arguments Program.Main takes for the copy dialog; the burn starts with
            // no click.
            WithCopyImage(image, () => run.Run("/copy", "F"));

            Assert.Equal(new[] { Running, Success }, run.Messages);
            Assert.True(Settings.Default.b_Copy);
            Assert.Equal(image, File.ReadAllBytes(Stand.Disc('F')));
            // close=True here, against close=False in the burn test, where the check box was
            // cleared.
            Assert.Equal("speed=1352\nclose=True\neject\n", File.ReadAllText(Stand.Disc('F', "log")));
        }

        [Fact]
        public void CopyDialogRefusesMediaItCannotBurnAndReportsAFailedBurn()
        {
            Settings.Default.b_Copy = false;
            Action<string, string, bool> refuses = (drive, message, withImage) =>
            {
                DialogRun run = new DialogRun();
                // 2048 bytes is one sector, while null leaves no Output.iso at all.
                WithCopyImage(withImage ? new byte[2048] : null, () => run.Run("/copy", drive));
                Assert.Equal(new[] { message }, run.Messages);
            };
            Stand.Machine('E', new byte[] { 1 });
            refuses("E", "The media in the drive is not blank, so the copy cannot be burned on it.", true);
            Stand.Machine('E', null);
            refuses("E", "There is no writable media in the drive.", true);
            Stand.Machine('E', new byte[0]);
            // Only E was set up, so Z gets the same message as E without media.
            refuses("Z", "There is no writable media in the drive.", true);
            // Without the image the worker fails; the box shows the last status text, none here.
            refuses("E", "", false);
            // None of the four runs burned, so the flag stays false.
            Assert.False(Settings.Default.b_Copy);
        }

        [Fact]
        public void WriteStreamReportsProgressUpTo100AndAFailureAsTheLastStatus()
        {
            Stand.Machine('E', new byte[0], 'F', new byte[] { 1 });
            // 300 KiB is 150 sectors, written as chunks of 32, 32, 32, 32 and 22 sectors. Since
            // 100 × written / 150 is truncated, the percents are 21, 42, 64, 85 and 100, and then
            // closing and Completed are also reported at 100.
            string image = WriteImage(Stand.Image(300 * 1024));
            // The worker is never started, so ReportProgress raises ProgressChanged at once on
            // this thread and reports fills while WriteStream runs.
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            List<ProgressChangedEventArgs> reports = new List<ProgressChangedEventArgs>();
            worker.ProgressChanged += (s, e) => reports.Add(e);

            Func<char, int> write = drive =>
            {
                System.Runtime.InteropServices.ComTypes.IStream stream = ImageRepository.LoadCOMStream(image);
                try
                {
                    // kvp.Value begins with the volume path, so its first character is the drive
                    // letter; ActiveDiscRecorder gives the unique id that WriteStream needs.
                    string recorder = BurnHelper.RecordersInfo.Single(kvp => kvp.Value[0] == drive).Key.ActiveDiscRecorder;
                    // At 5408 sectors per second each chunk sleeps 32 × 1000 / 5408 = 5 ms; eject
                    // is false, so the log gets no eject line.
                    return new BurnHelper(worker).WriteStream(stream, recorder, "IMAPI2", true, 5408, false);
                }
                finally
                {
                    // Released even when WriteStream throws, as it does for F below.
                    Marshal.FinalReleaseComObject(stream);
                }
            };
            Assert.Equal(0, write('E'));
            int[] percents = reports.Select(r => r.ProgressPercentage).ToArray();
            Assert.Equal(percents.OrderBy(p => p), percents);
            Assert.Equal(100, percents.Last());
            Assert.Equal("Completed.", reports.Last().UserState);
            Assert.Equal("speed=5408\nclose=True\n", File.ReadAllText(Stand.Disc('E', "log")));

            reports.Clear();
            // F is not blank, so Write throws a COMException; WriteStream reports its message as
            // the last status and then rethrows it.
            COMException failure = Assert.Throws<COMException>(() => write('F'));
            Assert.Equal(failure.Message, reports.Last().UserState);
        }
        [Fact]
        public void WithoutImapi2EachDialogAsksToInstallItAndClosesOnNo()
        {
            // BurnHelper meets IMAPI2 once per application domain, so this runs in a new one.
            string drives = Environment.GetEnvironmentVariable("IMAPI2_DRIVES");
            AppDomainSetup setup = new AppDomainSetup {
                ApplicationBase = Path.GetDirectoryName(typeof(BurnTests).Assembly.Location),
                ConfigurationFile = typeof(BurnTests).Assembly.Location + ".config" };
            AppDomain domain = AppDomain.CreateDomain("without IMAPI2", null, setup);
            // Cleared after the domain is made but before it runs any code. Environment variables
            // belong to the process, so MsftDiscMaster2 in the new domain finds none and throws.
            Environment.SetEnvironmentVariable("IMAPI2_DRIVES", null);
            try
            {
                domain.DoCallBack(RunBothDialogsAnsweringNo);
                // The callback stores any exception as text under "error", so a failure inside the
                // domain shows here as a non-null value.
                Assert.Null(domain.GetData("error"));
                // One message per dialog, the burn dialog's first; the copy dialog's text has a
                // line break.
                Assert.Equal(new[] {
                    "IMAPI2 is not installed on this machine. Do you want to install it?",
                    "IMAPI2 is not installed on this machine.\nDo you want to install it?" },
                    (string[])domain.GetData("messages"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("IMAPI2_DRIVES", drives);
                // Unloading discards the domain together with BurnHelper's failed static
                // initialization.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Runs inside the new domain and hands its results back only as a string and a string
        /// array through SetData.
        /// </summary>
        private static void RunBothDialogsAnsweringNo()
        {
            List<string> messages = new List<string>();
            try
            {
                // No arguments open the burn dialog and "/copy E" opens the copy dialog, as in
                // Program.Main.
                foreach (string[] args in new[] { new string[0], new[] { "/copy", "E" } })
                {
                    DialogRun run = new DialogRun { Answer = text => DialogResult.No };
                    run.Run(args);
                    messages.AddRange(run.Messages);
                }
            }
            catch (Exception ex)
            {
                AppDomain.CurrentDomain.SetData("error", ex.ToString());
            }
            AppDomain.CurrentDomain.SetData("messages", messages.ToArray());
        }
    }
}
