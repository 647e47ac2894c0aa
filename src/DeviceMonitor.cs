using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BurnMedia
{
    public enum VolumeFlags
    {
        NONE = 0,
        Volume_PhysicalMedia = 0x0001
    }

    public enum DeviceType
    {
        Volume = 0x00000002
    }

    public enum DeviceEventBroadcast
    {
        DBT_DEVICEARRIVAL = 0x8000,
        DBT_DEVICEREMOVECOMPLETE = 0x8004
    }

    /// <summary>
    /// Watches the owner window's WM_DEVICECHANGE messages and raises DeviceAction when a device of
    /// the watched type arrives in or leaves one of the watched drives.
    /// </summary>
    public class DeviceMonitor : NativeWindow
    {
        private const int WM_DEVICECHANGE = 0x0219;

        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_VOLUME
        {
            public int dbcv_size;
            public int dbcv_devicetype;
            public int dbcv_reserved;
            public int dbcv_unitmask;
            public short dbcv_flags;
        }

        public delegate void DeviceEventHandler(IList<char> drives, DeviceEventBroadcast eventType);

        public event DeviceEventHandler DeviceAction;

        private readonly VolumeFlags _flags;

        private readonly DeviceType _deviceType;

        /// <summary>
        /// The drive letters watched; events on other drives are ignored.
        /// </summary>
        public IList<char> Drives { get; set; }

        public DeviceMonitor(Control owner, VolumeFlags flags, DeviceType deviceType, IList<char> drives)
        {
            _flags = flags;
            _deviceType = deviceType;
            Drives = drives;
            AssignHandle(owner.Handle);
            // Lets go of the owner's handle with the owner, so that no later window is taken for it.
            owner.HandleDestroyed += (sender, e) => ReleaseHandle();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg != WM_DEVICECHANGE)
                return;
            DeviceEventBroadcast eventType = (DeviceEventBroadcast)m.WParam.ToInt64();
            if (eventType != DeviceEventBroadcast.DBT_DEVICEARRIVAL && eventType != DeviceEventBroadcast.DBT_DEVICEREMOVECOMPLETE)
                return;

            // Every broadcast begins with the header's size and device type; only a volume is read
            // further.
            if (Marshal.ReadInt32(m.LParam, 4) != (int)_deviceType)
                return;
            DEV_BROADCAST_VOLUME volume = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_VOLUME));
            if (((VolumeFlags)volume.dbcv_flags & _flags) != _flags)
                return;

            List<char> drives = new List<char>();
            for (int bit = 0; bit < 26; bit++)
            {
                char letter = (char)('A' + bit);
                if ((volume.dbcv_unitmask & (1 << bit)) != 0 && Drives.Contains(letter))
                    drives.Add(letter);
            }
            if (drives.Count > 0 && DeviceAction != null)
                DeviceAction(drives, eventType);
        }
    }
}
