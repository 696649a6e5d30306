/*
 * Lets the user pick a finger on a hand image and then take its print from the first
 * DigitalPersona reader found, or load it from a file, and returns the result as a FingerModel.
 * Loading the form and clicking a finger zone both go through StartInit, which enables Save/Export
 * once a name and an image exist and opens the reader the first time a name is set. Captures
 * arrive through OnCaptured, and the raw gray bytes become a 24-bit bitmap. SetStatus and
 * DrawPicture both go through Invoke, so the reader's callbacks can update the form. Closing the
 * form by any path cancels the capture and releases the reader.
 */
using DPUruNet;
using FingerprintReader.Controls;
using FingerprintReader.Helpers;
using FingerprintReader.Models;
using MetroFramework.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace FingerprintReader
{
    public partial class Capturer : FingerForm
    {
        /// <summary>
        /// Filled by InitFingerReader; only its first reader is used.
        /// </summary>
        private ReaderCollection readersDevices;
        /// <summary>
        /// Stays set after a successful lookup, so later StartInit calls don't open a second
        /// reader; it is only cleared when the form closes.
        /// </summary>
        private Reader currentReader;
        /// <summary>
        /// Full-size image of the current print, used for export and by GetFinger; the picture box
        /// shows only a scaled copy.
        /// </summary>
        private Bitmap currentBitmap;
        private FingerModel currentFinger;
        /// <summary>
        /// Every status message with its time; the status label shows only the last one.
        /// </summary>
        private List<LogModel> statusList = new List<LogModel>();

        public Capturer()
        {
            InitializeComponent();

            // Starts as Cancel so that any close other than Save reports Cancel to the caller.
            DialogResult = DialogResult.Cancel;

            btnClose.Click += (s, a) => { Close(); };

            imgHand.ZoneClicked += imgHand_ZoneClicked;
        }

        private void Capturer_Load(object sender, EventArgs e)
        {
            // Zones must exist before the user can click a finger.
            AddHandZones();
            StartInit();  
        }

        private void Capturer_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close path, including the Esc key and the close button, so the device
            // is never left capturing.
            CancelCaptureAndCloseReader();
        }
        
        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            // Export is only reachable when the button panel is enabled, which needs currentBitmap
            // to be set.
            saveFile.DefaultExt = ".png";
            saveFile.Filter = string.Format("Vingerafdruk|*.{0}", saveFile.DefaultExt);
            saveFile.Title = "Geef een bestandnaam voor de vingerafdruk op";

            if (saveFile.ShowDialog() == DialogResult.OK)
            {
                // Format and output size come from the settings, not from the chosen file
                // extension.
                ImageHelper.SaveImage(currentBitmap, SettingsHelper.ImageFileFormat, saveFile.FileName, SettingsHelper.ImageExportSize);
            }
        }

        private void imgHand_ZoneClicked(object sender, Zone e)
        {
            // The zone name becomes the finger name; StartInit then opens the reader if it isn't
            // open yet.
            txtFinger.Text = e.Name;
            StartInit();
        }

        private void pbFinger_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A print loaded from a file takes the place of a captured one.
            if (fileOpen.ShowDialog() == DialogResult.OK)
            {
                // The loaded image replaces the full-size bitmap used for export.
                currentBitmap = ImageHelper.LoadImage(fileOpen.FileName);
                pbFinger.Image = new Bitmap(currentBitmap, pbFinger.Size);
                // Re-evaluates the buttons, which are enabled only if a finger name is also set.
                StartInit();
            }
        }

        private void lblStatus_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Passes the log list itself, so the viewer sees every message up to now.
            using (var logViewer = new LogViewer() { Logs = statusList })
            {
                logViewer.ShowDialog();
            }
        }

        /// <summary>
        /// Called before the form is shown to preload an existing finger; its image may be null, in
        /// which case the picture box stays empty.
        /// </summary>
        public void SetFinger(FingerModel finger)
        {
            currentFinger = finger;

            txtFinger.Text = finger.Name;

            currentBitmap = finger.Image;

            if (currentBitmap != null)
                pbFinger.Image = new Bitmap(currentBitmap, pbFinger.Size);
        }

        /// <summary>
        /// Takes the finger given to SetFinger and writes the current name and full-size bitmap
        /// into it.
        /// </summary>
        public FingerModel GetFinger()
        {
            var finger = currentFinger;

            finger.Name = txtFinger.Text;
            finger.Image = currentBitmap;

            return finger;
        }

        private void StartInit()
        {
            // Save and Export need both a finger name and an image.
            pnlButtons.Enabled = !string.IsNullOrWhiteSpace(txtFinger.Text) && currentBitmap != null;

            // The reader needs only a finger name, so capture can begin before any image exists.
            if (!string.IsNullOrWhiteSpace(txtFinger.Text) && currentReader == null)
            {
                InitFingerReader();
            }
        }

        private void InitFingerReader()
        {
            // If no device is found, currentReader stays null, so the next zone click searches
            // again.
            readersDevices = ReaderCollection.GetReaders();

            if (readersDevices.Count == 0)
            {
                SetStatus("Geen vingerafdruk apparaten gevonden");
                return;
            }

            currentReader = readersDevices.FirstOrDefault();
            // The handler is attached before capture starts, so the first capture has somewhere to
            // go.
            currentReader.On_Captured += OnCaptured;

            SetStatus("Vingerafdruk apparaat gevonden");

            // Short-circuit order: open, check or calibrate, then start capture; each step writes
            // its own status on failure and stops the rest.
            if (OpenReader() && GetStatus() && StartCapture())
            {
                SetStatus("Vingerafdruk apparaat is gereed. Plaats uw vinger...");
            }
        }

        private bool OpenReader()
        {
            var result = currentReader.Open(Constants.CapturePriority.DP_PRIORITY_COOPERATIVE);

            if (result != Constants.ResultCode.DP_SUCCESS)
            {
                SetStatus(string.Format("Vingerafdruk apparaat kan niet geopend worden. Resultaat: {0}", result));
                return false;
            }

            return true;
        }

        private bool StartCapture()
        {
            // Asks for ANSI data at the first resolution the reader reports; each finger placed
            // raises On_Captured.
            var result = currentReader.CaptureAsync(Constants.Formats.Fid.ANSI, Constants.CaptureProcessing.DP_IMG_PROC_DEFAULT, currentReader.Capabilities.Resolutions[0]);

            if (result != Constants.ResultCode.DP_SUCCESS)
            {
                SetStatus(string.Format("Scannen kan niet worden gestart. Resultaat: {0}", result));

                return false;
            }

            return true;
        }

        private void CancelCaptureAndCloseReader()
        {
            // Nothing to release when no reader was found.
            if (currentReader != null)
            {
                currentReader.CancelCapture();
                currentReader.Dispose();
                currentReader = null;
            }
        }

        private bool GetStatus()
        {
            var result = currentReader.GetStatus();

            if (result != Constants.ResultCode.DP_SUCCESS)
            {
                SetStatus(string.Format("Vingerafdruk apparaat status: {0}", result));
                return false;
            }

            // A busy device waits 50 ms and then reports failure, so this attempt gives up.
            if (currentReader.Status.Status == Constants.ReaderStatuses.DP_STATUS_BUSY)
            {
                SetStatus(string.Format("Vingerafdruk apparaat status: {0}", currentReader.Status.Status));
                Thread.Sleep(50);
                return false;
            }
            else if (currentReader.Status.Status == Constants.ReaderStatuses.DP_STATUS_NEED_CALIBRATION)
            {
                SetStatus(string.Format("Vingerafdruk apparaat status: {0}. Calibreren...", currentReader.Status.Status));

                // Calibration happens on the spot, and capture goes ahead only if it succeeds.
                var calibrateResult = currentReader.Calibrate();

                if (calibrateResult != Constants.ResultCode.DP_SUCCESS)
                {
                    SetStatus(string.Format("Vingerafdruk apparaat status na calibratie: {0}", calibrateResult));
                    return false;
                }

                SetStatus("Vingerafdruk apparaat gecalibreerd");
            }
            else if (currentReader.Status.Status != Constants.ReaderStatuses.DP_STATUS_READY)
            {
                SetStatus(string.Format("Vingerafdruk apparaat status: {0}", currentReader.Status.Status));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs as the reader's callback; any exception is shown as a status message and goes no
        /// further.
        /// </summary>
        private void OnCaptured(CaptureResult captureResult)
        {
            try
            {
                if (!CheckCaptureResult(captureResult))
                    return;

                // Each view is drawn in turn, so the last one is the one left shown and stored.
                foreach (Fid.Fiv fiv in captureResult.Data.Views)
                {
                    DrawPicture(CreateBitmap(fiv.RawImage, fiv.Width, fiv.Height));
                }
            }
            catch (Exception ex)
            {
                SetStatus(ex.Message);
            }
        }

        private bool CheckCaptureResult(CaptureResult captureResult)
        {
            // Reports a failed result code first; with no data and no error code, a bad quality is
            // reported, while a canceled capture is dropped quietly.
            if (captureResult.Data == null || captureResult.ResultCode != Constants.ResultCode.DP_SUCCESS)
            {
                if (captureResult.ResultCode != Constants.ResultCode.DP_SUCCESS)
                {
                    SetStatus(string.Format("Fout status na scannen: {0}", captureResult.ResultCode));
                    return false;
                }

                if (captureResult.Quality != Constants.CaptureQuality.DP_QUALITY_CANCELED)
                {
                    SetStatus(string.Format("Fount in scan kwaliteit: {0}", captureResult.Quality));
                    return false;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Expects one gray byte per pixel, row by row, with at least width × height bytes.
        /// </summary>
        private Bitmap CreateBitmap(byte[] bytes, int width, int height)
        {
            // Each gray value is copied into all three channels, so the result looks gray in a
            // color format.
            byte[] rgbBytes = new byte[bytes.Length * 3];
            for (int i = 0; i <= bytes.Length - 1; i++)
            {
                rgbBytes[(i * 3)] = bytes[i];
                rgbBytes[(i * 3) + 1] = bytes[i];
                rgbBytes[(i * 3) + 2] = bytes[i];
            }

            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

            // Rows are copied one at a time because Stride is padded to a multiple of 4 bytes: a
            // row 5 pixels wide has 15 bytes of data but a stride of 16.
            for (int i = 0; i <= bmp.Height - 1; i++)
            {
                IntPtr p = new IntPtr(data.Scan0.ToInt64() + data.Stride * i);
                Marshal.Copy(rgbBytes, i * bmp.Width * 3, p, bmp.Width * 3);
            }

            bmp.UnlockBits(data);

            return bmp;
        }

        private void AddHandZones()
        {
            // Clearing first keeps zones from being added twice if this runs again.
            imgHand.ClearZones();
            imgHand.AddZone(new Zone("Pink", 0, 75, 50, 50));
            imgHand.AddZone(new Zone("Ringvinger", 52, 21, 50, 50));
            imgHand.AddZone(new Zone("Middelvinger", 103, 0, 50, 50));
            imgHand.AddZone(new Zone("Wijsvinger", 172, 17, 50, 50));
            imgHand.AddZone(new Zone("Duim", 291, 182, 50, 50));
        }

        protected void SetStatus(string message)
        {
            // Invoke runs the update on the UI thread, because OnCaptured calls this from the
            // reader's callback.
            this.Invoke(new Function(delegate()
            {
                statusList.Add(new LogModel(DateTime.Now, message));

                lblStatus.Text = message;
            }));
        }

        private void DrawPicture(Bitmap bitmap)
        {
            // Runs on the UI thread for the same reason as SetStatus. The full-size bitmap is kept
            // for export, and the picture box gets a copy scaled to its size. Only the previous
            // copy is disposed: the previous full-size bitmap may be the caller's finger image.
            this.Invoke(new Function(delegate()
            {
                var previousImage = pbFinger.Image;
                currentBitmap = bitmap;
                pbFinger.Image = new Bitmap(bitmap, pbFinger.Size);
                if (previousImage != null)
                    previousImage.Dispose();
                // Capture only starts once a finger name is set, so name and image are both
                // present here.
                pnlButtons.Enabled = true;
            }));
        }

        /// <summary>
        /// A delegate with no parameters, so Invoke can take the anonymous methods in SetStatus and
        /// DrawPicture.
        /// </summary>
        private delegate void Function();     
    }  
}
