// Stand-in for the fingerprint reader's SDK, a device that can't be had here. When the environment
// variable STANDIN_READER_IMAGE names an image file, GetReaders finds one reader, whose capture
// hands that image back as 8-bit grey samples; without it no reader is found.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace DPUruNet
{
    public static class Constants
    {
        public enum ResultCode
        {
            DP_SUCCESS,
        }

        public enum CapturePriority
        {
            DP_PRIORITY_COOPERATIVE,
        }

        public enum CaptureProcessing
        {
            DP_IMG_PROC_DEFAULT,
        }

        public enum CaptureQuality
        {
            DP_QUALITY_GOOD,
            DP_QUALITY_CANCELED,
        }

        public enum ReaderStatuses
        {
            DP_STATUS_READY,
            DP_STATUS_BUSY,
            DP_STATUS_NEED_CALIBRATION,
        }

        public static class Formats
        {
            public enum Fid
            {
                ANSI,
            }
        }
    }

    public class ReaderCollection : List<Reader>
    {
        public static ReaderCollection GetReaders()
        {
            var readers = new ReaderCollection();
            var imagePath = Environment.GetEnvironmentVariable("STANDIN_READER_IMAGE");

            if (!string.IsNullOrEmpty(imagePath))
            {
                readers.Add(new Reader(imagePath));
            }

            return readers;
        }
    }

    public class Reader : IDisposable
    {
        public delegate void CaptureCallback(CaptureResult result);

        public event CaptureCallback On_Captured;

        private readonly string imagePath;
        private volatile bool cancelled;

        public Reader(string imagePath)
        {
            this.imagePath = imagePath;
            Capabilities = new ReaderCapabilities();
            Status = new ReaderStatus();
        }

        public ReaderCapabilities Capabilities { get; private set; }

        public ReaderStatus Status { get; private set; }

        /// <summary>
        /// Here Open ignores the priority and reports success without touching any device; the
        /// SDK's Open returns an error code when the reader can't be opened.
        /// </summary>
        public Constants.ResultCode Open(Constants.CapturePriority priority)
        {
            return Constants.ResultCode.DP_SUCCESS;
        }

        /// <summary>
        /// GetStatus here only returns success and leaves Status as it is, DP_STATUS_READY by
        /// default; the SDK's GetStatus reads the device's state into Status.
        /// </summary>
        public Constants.ResultCode GetStatus()
        {
            return Constants.ResultCode.DP_SUCCESS;
        }

        public Constants.ResultCode Calibrate()
        {
            Status.Status = Constants.ReaderStatuses.DP_STATUS_READY;
            return Constants.ResultCode.DP_SUCCESS;
        }

        /// <summary>
        /// Raises On_Captured once, from another thread, with the image as one grey byte a pixel,
        /// rows packed.
        /// </summary>
        public Constants.ResultCode CaptureAsync(Constants.Formats.Fid format, Constants.CaptureProcessing processing, int resolution)
        {
            cancelled = false;
            // Unlike the SDK, which waits for a finger on the sensor, capture here starts at once
            // and ignores format, processing and resolution.
            new Thread(() =>
            {
                var result = new CaptureResult { ResultCode = Constants.ResultCode.DP_SUCCESS, Quality = Constants.CaptureQuality.DP_QUALITY_GOOD, Data = new Fid() };

                using (var bitmap = new Bitmap(imagePath))
                {
                    var fiv = new Fid.Fiv { Width = bitmap.Width, Height = bitmap.Height, RawImage = new byte[bitmap.Width * bitmap.Height] };
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        for (int x = 0; x < bitmap.Width; x++)
                        {
                            var color = bitmap.GetPixel(x, y);
                            fiv.RawImage[y * bitmap.Width + x] = (byte)((color.R + color.G + color.B) / 3);
                        }
                    }
                    result.Data.Views.Add(fiv);
                }

                if (!cancelled && On_Captured != null)
                {
                    On_Captured(result);
                }
            }) { IsBackground = true }.Start();

            return Constants.ResultCode.DP_SUCCESS;
        }

        public void CancelCapture()
        {
            cancelled = true;
        }

        public void Dispose()
        {
            cancelled = true;
        }
    }

    public class ReaderCapabilities
    {
        public int[] Resolutions { get; } = { 500 };
    }

    public class ReaderStatus
    {
        public Constants.ReaderStatuses Status { get; set; }
    }

    public class CaptureResult
    {
        public Constants.ResultCode ResultCode { get; set; }

        public Constants.CaptureQuality Quality { get; set; }

        public Fid Data { get; set; }
    }

    public class Fid
    {
        public List<Fiv> Views { get; } = new List<Fiv>();

        public class Fiv
        {
            public byte[] RawImage { get; set; }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }
}
