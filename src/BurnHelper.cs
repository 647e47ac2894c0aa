using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices.ComTypes;
using IMAPI2.Interop;

namespace BurnMedia
{
    /// <summary>
    /// Queries the recorders and their media, and writes a stream to blank media, through IMAPI2.
    /// </summary>
    public class BurnHelper
    {
        // Created once. Where IMAPI2 is missing this throws COMException 0x80040154, which reaches
        // the first caller wrapped in a TypeInitializationException.
        private static readonly MsftDiscMaster2 _discMaster = new MsftDiscMaster2();

        private readonly BackgroundWorker _worker;

        private int _percent;

        public BurnHelper(BackgroundWorker worker)
        {
            _worker = worker;
        }

        /// <summary>
        /// One recorder per entry: the recorder, and its text beginning with its volume path, like
        /// "E:\ [VENDOR] PRODUCT REV". Null when there is no recorder.
        /// </summary>
        public static List<KeyValuePair<IDiscRecorder2, string>> RecordersInfo
        {
            get
            {
                List<KeyValuePair<IDiscRecorder2, string>> recorders = new List<KeyValuePair<IDiscRecorder2, string>>();
                foreach (string uniqueId in _discMaster)
                {
                    IDiscRecorder2 recorder = new MsftDiscRecorder2();
                    recorder.InitializeDiscRecorder(uniqueId);
                    object[] volumes = recorder.VolumePathNames;
                    string text = string.Format("{0} [{1}] {2} {3}",
                        volumes.Length > 0 ? volumes[0] : string.Empty,
                        recorder.VendorId.Trim(), recorder.ProductId.Trim(), recorder.ProductRevision.Trim());
                    recorders.Add(new KeyValuePair<IDiscRecorder2, string>(recorder, text));
                }
                return recorders.Count > 0 ? recorders : null;
            }
        }

        /// <summary>
        /// The physical media type in each recorder that holds supported media.
        /// </summary>
        public static List<IMAPI_MEDIA_PHYSICAL_TYPE> GetMediaTypes()
        {
            List<IMAPI_MEDIA_PHYSICAL_TYPE> types = new List<IMAPI_MEDIA_PHYSICAL_TYPE>();
            List<KeyValuePair<IDiscRecorder2, string>> recorders = RecordersInfo;
            if (recorders != null)
            {
                foreach (KeyValuePair<IDiscRecorder2, string> kvp in recorders)
                {
                    if (CanWriteMedia(kvp.Key))
                        types.Add(CreateFormat(kvp.Key).CurrentPhysicalMediaType);
                }
            }
            return types;
        }

        /// <summary>
        /// The media's write speeds, each with its speed in sectors per second as text.
        /// </summary>
        public static List<KeyValuePair<IWriteSpeedDescriptor, string>> GetSpeedDescriptors(IDiscRecorder2 recorder)
        {
            List<KeyValuePair<IWriteSpeedDescriptor, string>> speeds = new List<KeyValuePair<IWriteSpeedDescriptor, string>>();
            foreach (IWriteSpeedDescriptor descriptor in CreateFormat(recorder).SupportedWriteSpeedDescriptors)
            {
                speeds.Add(new KeyValuePair<IWriteSpeedDescriptor, string>(descriptor, descriptor.WriteSpeed.ToString()));
            }
            return speeds;
        }

        public static string GetMediaStateDescription(IDiscRecorder2 recorder)
        {
            if (!CanWriteMedia(recorder))
                return "No media or not supported.";
            MsftDiscFormat2Data format = CreateFormat(recorder);
            return string.Format("{0}, {1}",
                format.CurrentPhysicalMediaType.ToString().Replace("IMAPI_MEDIA_TYPE_", string.Empty),
                format.MediaHeuristicallyBlank ? "blank" : "not blank");
        }

        /// <summary>
        /// True when the recorder and its media are supported for writing data; false for null.
        /// </summary>
        public static bool CanWriteMedia(IDiscRecorder2 recorder)
        {
            if (recorder == null)
                return false;
            MsftDiscFormat2Data format = new MsftDiscFormat2Data();
            return format.IsRecorderSupported(recorder) && format.IsCurrentMediaSupported(recorder);
        }

        public static bool IsMediaBlank(IDiscRecorder2 recorder)
        {
            return CreateFormat(recorder).MediaHeuristicallyBlank;
        }

        /// <summary>
        /// Writes the stream to the media in the recorder, reporting 0..100 percent with a status
        /// text through the worker, and returns 0. A failure is reported as the last status text
        /// and thrown on.
        /// </summary>
        public int WriteStream(IStream stream, string recorderUniqueId, string clientName, bool closeMedia, int speed, bool eject)
        {
            try
            {
                IDiscRecorder2 recorder = new MsftDiscRecorder2();
                recorder.InitializeDiscRecorder(recorderUniqueId);
                MsftDiscFormat2Data format = CreateFormat(recorder);
                format.ClientName = clientName;
                format.ForceMediaToBeClosed = closeMedia;
                format.SetWriteSpeed(speed, false);
                format.Update += new DDiscFormat2DataEvents_UpdateEventHandler(FormatUpdate);
                try
                {
                    format.Write(stream);
                }
                finally
                {
                    format.Update -= new DDiscFormat2DataEvents_UpdateEventHandler(FormatUpdate);
                }
                if (eject)
                    recorder.EjectMedia();
                return 0;
            }
            catch (Exception ex)
            {
                _worker.ReportProgress(_percent, ex.Message);
                throw;
            }
        }

        private void FormatUpdate(object sender, object progress)
        {
            IDiscFormat2DataEventArgs args = (IDiscFormat2DataEventArgs)progress;
            string text;
            switch (args.CurrentAction)
            {
                case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_WRITING_DATA:
                    if (args.SectorCount > 0)
                        _percent = (int)(100L * (args.LastWrittenLba - args.StartLba) / args.SectorCount);
                    text = string.Format("Writing data: {0}%", _percent);
                    break;
                case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_FINALIZATION:
                    text = "Closing the media...";
                    break;
                case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_COMPLETED:
                    _percent = 100;
                    text = "Completed.";
                    break;
                default:
                    text = args.CurrentAction.ToString();
                    break;
            }
            _worker.ReportProgress(_percent, text);
        }

        private static MsftDiscFormat2Data CreateFormat(IDiscRecorder2 recorder)
        {
            MsftDiscFormat2Data format = new MsftDiscFormat2Data();
            format.Recorder = recorder;
            return format;
        }
    }
}
