// STAND-IN: a plain replacement for Windows' Image Mastering API v2 (IMAPI2) and the disc burner
// behind it, which these machines lack. It holds only the members that BurnHelper calls.
//
// Its drives are the one-letter folders in the folder that the environment variable IMAPI2_DRIVES
// names: folder E is a recorder at E:\. A file "disc" in it is the media: no file, no media; an
// empty file, a blank DVD+R; a non-empty one, written media. Writing copies the stream into "disc"
// at the set speed and appends the speed, the closing and an eject to a file "log" beside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace IMAPI2.Interop
{
    /// <summary>
    /// Only DVD+R is declared in this stub, while IMAPI2's physical media type enum lists many more
    /// media types.
    /// </summary>
    public enum IMAPI_MEDIA_PHYSICAL_TYPE
    {
        IMAPI_MEDIA_TYPE_DVDPLUSR = 6
    }

    public enum IMAPI_FORMAT2_DATA_WRITE_ACTION
    {
        /// <summary>
        /// Only these three actions are raised in this stub; IMAPI2 also reports others, such as
        /// validating media, which BurnHelper shows by their enum name.
        /// </summary>
        IMAPI_FORMAT2_DATA_WRITE_ACTION_WRITING_DATA = 4,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_FINALIZATION = 5,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_COMPLETED = 6
    }

    public interface IDiscRecorder2
    {
        string ActiveDiscRecorder { get; }
        string VendorId { get; }
        string ProductId { get; }
        string ProductRevision { get; }
        object[] VolumePathNames { get; }
        void InitializeDiscRecorder(string recorderUniqueId);
        void EjectMedia();
    }

    public interface IWriteSpeedDescriptor
    {
        int WriteSpeed { get; }
    }

    public interface IDiscFormat2DataEventArgs
    {
        IMAPI_FORMAT2_DATA_WRITE_ACTION CurrentAction { get; }
        int StartLba { get; }
        int SectorCount { get; }
        int LastWrittenLba { get; }
    }

    public delegate void DDiscFormat2DataEvents_UpdateEventHandler(object sender, object progress);

    /// <summary>
    /// Enumerates the unique ids of the recorders: the full paths of the drive folders.
    /// </summary>
    public class MsftDiscMaster2 : IEnumerable
    {
        private readonly string _root = Environment.GetEnvironmentVariable("IMAPI2_DRIVES");

        public MsftDiscMaster2()
        {
            if (string.IsNullOrEmpty(_root) || !Directory.Exists(_root))
                throw new COMException("Class not registered", unchecked((int)0x80040154));
        }

        public IEnumerator GetEnumerator()
        {
            List<string> ids = new List<string>();
            foreach (string dir in Directory.GetDirectories(_root))
            {
                if (Path.GetFileName(dir).Length == 1 && char.IsLetter(Path.GetFileName(dir)[0]))
                    ids.Add(dir);
            }
            ids.Sort(StringComparer.Ordinal);
            return ids.GetEnumerator();
        }
    }

    public class MsftDiscRecorder2 : IDiscRecorder2
    {
        internal string Folder { get; private set; }

        public string ActiveDiscRecorder { get { return Folder; } }
        /// <summary>
        /// Vendor, product and revision are fixed in this stub, unlike IMAPI2, which reads them
        /// from the drive.
        /// </summary>
        public string VendorId { get { return "STANDIN"; } }
        public string ProductId { get { return "DVD Writer"; } }
        public string ProductRevision { get { return "1.0"; } }

        public object[] VolumePathNames
        {
            get { return new object[] { Path.GetFileName(Folder).ToUpperInvariant() + ":\\" }; }
        }

        public void InitializeDiscRecorder(string recorderUniqueId)
        {
            if (!Directory.Exists(recorderUniqueId))
                throw new COMException("No such recorder: " + recorderUniqueId, unchecked((int)0x80070057));
            Folder = recorderUniqueId;
        }

        public void EjectMedia()
        {
            // Only appends a line to the log, while IMAPI2 ejects the drive's tray.
            File.AppendAllText(Path.Combine(Folder, "log"), "eject\n");
        }
    }

    internal class WriteSpeedDescriptor : IWriteSpeedDescriptor
    {
        public int WriteSpeed { get; set; }
    }

    internal class DiscFormat2DataEventArgs : IDiscFormat2DataEventArgs
    {
        public IMAPI_FORMAT2_DATA_WRITE_ACTION CurrentAction { get; set; }
        public int StartLba { get; set; }
        public int SectorCount { get; set; }
        public int LastWrittenLba { get; set; }
    }

    public class MsftDiscFormat2Data
    {
        private const int SectorSize = 2048;
        // One DVD speed (1,385,000 bytes per second) in sectors per second.
        private const int DvdSpeed1x = 676;
        private int _speed = DvdSpeed1x;

        public event DDiscFormat2DataEvents_UpdateEventHandler Update;

        public IDiscRecorder2 Recorder { get; set; }
        public string ClientName { get; set; }
        public bool ForceMediaToBeClosed { get; set; }

        public bool IsRecorderSupported(IDiscRecorder2 recorder)
        {
            // Any recorder of this class counts as supported in this stub, where IMAPI2 checks the
            // drive.
            return recorder is MsftDiscRecorder2;
        }

        public bool IsCurrentMediaSupported(IDiscRecorder2 recorder)
        {
            return File.Exists(DiscPath(recorder));
        }

        public IMAPI_MEDIA_PHYSICAL_TYPE CurrentPhysicalMediaType
        {
            // Always DVD+R once a disc file exists, where IMAPI2 reports the media actually in the
            // drive.
            get { Media(); return IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSR; }
        }

        public bool MediaHeuristicallyBlank
        {
            get { return Media().Length == 0; }
        }

        public object[] SupportedWriteSpeedDescriptors
        {
            get
            {
                Media();
                // A fixed list in this stub, not the speeds the media reports as in IMAPI2.
                return new object[] {
                    new WriteSpeedDescriptor { WriteSpeed = 8 * DvdSpeed1x },
                    new WriteSpeedDescriptor { WriteSpeed = 4 * DvdSpeed1x },
                    new WriteSpeedDescriptor { WriteSpeed = 2 * DvdSpeed1x } };
            }
        }

        public void SetWriteSpeed(int RequestedSectorsPerSecond, bool RotationTypeIsPureCAV)
        {
            // The rotation flag is ignored in this stub.
            _speed = RequestedSectorsPerSecond;
        }

        /// <summary>
        /// Copies the whole stream into the media, taking as long as a drive at the set speed.
        /// </summary>
        public void Write(IStream data)
        {
            if (Media().Length != 0)
                throw new COMException("The media is not blank.", unchecked((int)0x80004005));
            string folder = Path.GetDirectoryName(DiscPath(Recorder));
            File.AppendAllText(Path.Combine(folder, "log"),
                string.Format("speed={0}\nclose={1}\n", _speed, ForceMediaToBeClosed));

            data.Seek(0, 0, IntPtr.Zero);
            System.Runtime.InteropServices.ComTypes.STATSTG stat;
            data.Stat(out stat, 1);
            DiscFormat2DataEventArgs progress = new DiscFormat2DataEventArgs {
                CurrentAction = IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_WRITING_DATA,
                SectorCount = (int)((stat.cbSize + SectorSize - 1) / SectorSize) };

            const int chunkSectors = 32;
            byte[] buffer = new byte[chunkSectors * SectorSize];
            IntPtr read = Marshal.AllocHGlobal(sizeof(int));
            try
            {
                using (FileStream disc = new FileStream(DiscPath(Recorder), FileMode.Create))
                {
                    while (true)
                    {
                        data.Read(buffer, buffer.Length, read);
                        int count = Marshal.ReadInt32(read);
                        if (count == 0)
                            break;
                        disc.Write(buffer, 0, count);
                        int sectors = (count + SectorSize - 1) / SectorSize;
                        Thread.Sleep(_speed > 0 ? sectors * 1000 / _speed : 0);
                        progress.LastWrittenLba += sectors;
                        Raise(progress);
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(read);
            }
            if (ForceMediaToBeClosed)
            {
                progress.CurrentAction = IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_FINALIZATION;
                Raise(progress);
            }
            progress.CurrentAction = IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_COMPLETED;
            Raise(progress);
        }

        private void Raise(DiscFormat2DataEventArgs progress)
        {
            DDiscFormat2DataEvents_UpdateEventHandler handler = Update;
            if (handler != null)
                handler(this, progress);
        }

        private static string DiscPath(IDiscRecorder2 recorder)
        {
            return Path.Combine(((MsftDiscRecorder2)recorder).Folder, "disc");
        }

        private FileInfo Media()
        {
            FileInfo disc = new FileInfo(DiscPath(Recorder));
            if (!disc.Exists)
                throw new COMException("There is no media in the device.", unchecked((int)0x80004005));
            return disc;
        }
    }
}
