/*
 * Fakes Windows device-change notifications by writing a DEV_BROADCAST_VOLUME into unmanaged
 * memory and sending WM_DEVICECHANGE through the internal XplatUI.SendMessage of Mono's WinForms.
 * The first test runs the burn dialog through DialogRun. Before each message it deletes or
 * restores drive E's disc file, then checks the Burn button and the speed list. The second test
 * puts two DeviceMonitor instances on bare forms on the shared UI thread and records, in order,
 * which messages each one raises as DeviceAction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BurnMedia;
using Xunit;

namespace EZBurner.Tests
{
    public class DeviceMonitorTests
    {
        /// <summary>
        /// Device type of a device-interface broadcast, used to show that a non-volume type is
        /// ignored.
        /// </summary>
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;

        /// <summary>
        /// Sends the window WM_DEVICECHANGE with a DEV_BROADCAST_VOLUME, as Windows does.
        /// </summary>
        private static void SendDeviceChange(IntPtr window, DeviceEventBroadcast eventType, int deviceType, int unitMask, short flags)
        {
            // The DEV_BROADCAST_VOLUME fields are laid out as follows: ints for size, device type
            // and reserved at offsets 0, 4 and 8, the unit mask at 12, and a short of flags at 16.
            IntPtr volume = Marshal.AllocHGlobal(20);
            try
            {
                Marshal.WriteInt32(volume, 0, 18);
                Marshal.WriteInt32(volume, 4, deviceType);
                Marshal.WriteInt32(volume, 8, 0);
                Marshal.WriteInt32(volume, 12, unitMask);
                Marshal.WriteInt16(volume, 16, flags);
                Type xplatUI = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");
                Type msg = typeof(Form).Assembly.GetType("System.Windows.Forms.Msg");
                // The buffer is freed as soon as the send returns, so the window has to read it
                // during the call; the event type travels in wParam and the buffer pointer in
                // lParam.
                xplatUI.GetMethod("SendMessage", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
                    .Invoke(null, new object[] { window, Enum.ToObject(msg, 0x0219), (IntPtr)(int)eventType, volume });
            }
            finally
            {
                Marshal.FreeHGlobal(volume);
            }
        }

        [Fact]
        public void BurnFollowsMediaLeavingAndArrivingInTheSelectedDrive()
        {
            // Drive E holds a blank disc, so the dialog opens with Burn enabled.
            Stand.Machine('E', new byte[0]);
            DialogRun run = new DialogRun();
            run.Then(dialog =>
            {
                Button burn = DialogRun.Find<Button>(dialog, "_btnBurn");
                ComboBox speeds = DialogRun.Find<ComboBox>(dialog, "_cbxSpeed");
                Assert.True(burn.Enabled);
                File.Delete(Stand.Disc('E'));
                // Unit mask bit 0 is drive A, so 1 << 4 = 16 names drive E; flags 1 marks a change
                // of media rather than of the drive itself.
                SendDeviceChange(dialog.Handle, DeviceEventBroadcast.DBT_DEVICEREMOVECOMPLETE, (int)DeviceType.Volume, 1 << 4, 1);
                Assert.False(burn.Enabled);
                Assert.Empty(speeds.Items);

                // The file is restored before the arrival is sent, just as the removal was sent
                // after deleting it.
                File.WriteAllBytes(Stand.Disc('E'), new byte[0]);
                SendDeviceChange(dialog.Handle, DeviceEventBroadcast.DBT_DEVICEARRIVAL, (int)DeviceType.Volume, 1 << 4, 1);
                Assert.True(burn.Enabled);
                Assert.Equal(3, speeds.Items.Count);
                // Closing the dialog ends Run, which then checks that this single step ran.
                DialogRun.Find<Button>(dialog, "_btnClose").PerformClick();
            });
            run.Run();
        }

        [Fact]
        public void MonitorRaisesOnlyForWatchedDrivesOfTheTypeAndFlagsAskedFor()
        {
            DialogRun.OnUiThread(() =>
            {
                using (Form media = new Form(), any = new Form())
                {
                    List<string> events = new List<string>();
                    // This monitor watches E and asks for physical-media changes only, while onAny
                    // watches E with no flag requirement.
                    DeviceMonitor onMedia = new DeviceMonitor(media, VolumeFlags.Volume_PhysicalMedia, DeviceType.Volume, new List<char> { 'E' });
                    onMedia.DeviceAction += (drives, eventType) => events.Add("media " + new string(((List<char>)drives).ToArray()) + " " + eventType);
                    DeviceMonitor onAny = new DeviceMonitor(any, VolumeFlags.NONE, DeviceType.Volume, new List<char> { 'E' });
                    onAny.DeviceAction += (drives, eventType) => events.Add("any " + new string(((List<char>)drives).ToArray()) + " " + eventType);

                    // Each monitor hears only its own form. An E|F arrival gives "media E" because
                    // F is unwatched, and the E removal gives "media E". F alone, the
                    // device-interface type and flags 0 give nothing, but onAny accepts flags 0.
                    // After watching F, E|F gives "media F".
                    SendDeviceChange(media.Handle, DeviceEventBroadcast.DBT_DEVICEARRIVAL, (int)DeviceType.Volume, (1 << 4) | (1 << 5), 1);
                    SendDeviceChange(media.Handle, DeviceEventBroadcast.DBT_DEVICEREMOVECOMPLETE, (int)DeviceType.Volume, 1 << 4, 1);
                    SendDeviceChange(media.Handle, DeviceEventBroadcast.DBT_DEVICEARRIVAL, (int)DeviceType.Volume, 1 << 5, 1);
                    SendDeviceChange(media.Handle, DeviceEventBroadcast.DBT_DEVICEARRIVAL, DBT_DEVTYP_DEVICEINTERFACE, 1 << 4, 1);
                    SendDeviceChange(media.Handle, DeviceEventBroadcast.DBT_DEVICEARRIVAL, (int)DeviceType.Volume, 1 << 4, 0);
                    SendDeviceChange(any.Handle, DeviceEventBroadcast.DBT_DEVICEARRIVAL, (int)DeviceType.Volume, 1 << 4, 0);
                    onMedia.Drives = new List<char> { 'F' };
                    SendDeviceChange(media.Handle, DeviceEventBroadcast.DBT_DEVICEARRIVAL, (int)DeviceType.Volume, (1 << 4) | (1 << 5), 1);

                    Assert.Equal(new[] { "media E DBT_DEVICEARRIVAL", "media E DBT_DEVICEREMOVECOMPLETE", "any E DBT_DEVICEARRIVAL", "media F DBT_DEVICEARRIVAL" }, events);
                }
            });
        }
    }
}
