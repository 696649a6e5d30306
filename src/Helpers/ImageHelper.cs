/*
 * Keeps each finger image as an encrypted file at ApplicationFingerImagesPath/<person id>/<finger
 * id>.png. Images load lazily into FingerModel.Image through LoadEncryptedImage and
 * EncryptionHelper.DecryptFile. On save, ConvertImage turns the bitmap into bytes,
 * EncryptionHelper.EncryptFile encrypts them, and the result replaces any existing file. The plain
 * load and resized save, opacity, resize and conversion helpers are standalone bitmap utilities;
 * WebHelper uses ConvertImage for uploads.
 */
using FingerprintReader.Models;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace FingerprintReader.Helpers
{
    public class ImageHelper
    {
        /// <summary>
        /// Load all finger images that are not loaded yet ...
        /// </summary>
        /// <param name="person"></param>
        public static void LoadFingers(PersonModel person)
        {
            // A null person, missing list or zero count means there is nothing to load and is not
            // an error. The id checks below do throw.
            if (person == null || person.Fingers == null || person.FingerCount == 0)
                return;

            if (person.Id == Guid.Empty)
                throw new ArgumentException("person cannot be NULL and person.Id cannot be empty", "person");
            // Every finger id is validated before any file is read, so a single empty id stops the
            // whole load.
            if (person.Fingers.Any(f => f.Id == Guid.Empty))
                throw new ArgumentException("finger cannot be NULL and finger.Id cannot be empty", "person.Fingers");

            foreach (var finger in person.Fingers)
            {
                LoadFinger(person, finger);
            }
        }

        public static void LoadFinger(PersonModel person, FingerModel finger)
        {
            if (person == null || person.Id == Guid.Empty)
                throw new ArgumentException("person cannot be NULL and person.Id cannot be empty", "person");
            if (finger == null || finger.Id == Guid.Empty)
                throw new ArgumentException("finger cannot be NULL and finger.Id cannot be empty", "finger");

            // A finger that already holds an image is left untouched. If the file is missing,
            // LoadEncryptedImage returns null, the image stays null, and Reset still runs.
            if (finger.Image == null)
            {
                string fileName = Path.Combine(SettingsHelper.ApplicationFingerImagesPath, person.Id.ToString(), $"{finger.Id.ToString()}.png");
                finger.Image = LoadEncryptedImage(fileName);
                finger.Reset();
            }
        }

        public static void SaveFinger(PersonModel person, FingerModel finger)
        {
            if (person == null || person.Id == Guid.Empty)
                throw new ArgumentException("person cannot be NULL and person.Id cannot be empty", "person");
            if (finger == null || finger.Id == Guid.Empty)
                throw new ArgumentException("finger cannot be NULL and finger.Id cannot be empty", "finger");

            // Only a finger flagged as changed is written. This method leaves the flag as it is.
            if (finger.IsImageChanged)
            {
                string fileName = Path.Combine(SettingsHelper.ApplicationFingerImagesPath, person.Id.ToString(), $"{finger.Id.ToString()}.png");
                SaveAndEncryptImage(finger.Image, SettingsHelper.ImageFileFormat, fileName);
            }
        }

        /// <summary>
        /// Save all finger images that are changed
        /// </summary>
        /// <param name="person"></param>
        public static void SaveFingers(PersonModel person)
        {
            if (person == null || person.Id == Guid.Empty)
                throw new ArgumentException("person cannot be NULL and person.Id cannot be empty", "person");
            // All fingers are validated before any file is written, so a bad entry prevents
            // partial saves.
            if (person.Fingers.Any(f => f == null || f.Id == Guid.Empty))
                throw new ArgumentException("finger cannot be NULL and finger.Id cannot be empty", "person.Fingers");

            // Fingers without an image or without changes are skipped; the others overwrite their
            // encrypted file.
            foreach (var finger in person.Fingers.Where(f => f.Image != null && f.IsImageChanged))
            {
                string fileName = Path.Combine(SettingsHelper.ApplicationFingerImagesPath, person.Id.ToString(), $"{finger.Id.ToString()}.png");
                SaveAndEncryptImage(finger.Image, SettingsHelper.ImageFileFormat, fileName);
            }
        }

        /// <summary>
        /// Returns null for a missing file. Image.FromFile keeps the file open until the bitmap is
        /// disposed, and the cast fails for an image that is not a Bitmap.
        /// </summary>
        public static Bitmap LoadImage(string fileName)
        {
            if (File.Exists(fileName))
            {
                return (Bitmap)Image.FromFile(fileName);
            }
            return null;
        }

        public static void SaveImage(Bitmap bitmap, ImageFormat format, string fileName, Size newSize)
        {
            // Creates the folder when needed and deletes an existing file, so the save below
            // always writes a fresh file.
            var file = new FileInfo(fileName);
            if (!file.Directory.Exists)
                file.Directory.Create();
            if (file.Exists)
                file.Delete();
            // Only the resized copy is disposed; the caller still owns the source bitmap.
            using (var resized = ResizeImage(bitmap, newSize))
            {
                resized.Save(fileName, format);
            }
        }

        public static Bitmap LoadEncryptedImage(string fileName)
        {
            if (File.Exists(fileName))
            {
                // The whole file is decrypted into memory. The image is copied into a new Bitmap
                // because an image read from a stream needs that stream to stay open, and the
                // stream is disposed here.
                using (var mem = new MemoryStream(EncryptionHelper.DecryptFile(fileName)))
                using (var image = Image.FromStream(mem))
                {
                    return new Bitmap(image);
                }
            }
            return null;
        }

        /// <summary>
        /// Same folder and overwrite handling as SaveImage, but with no resizing. The bytes are
        /// encrypted before being written.
        /// </summary>
        public static void SaveAndEncryptImage(Bitmap bitmap, ImageFormat format, string fileName)
        {
            var file = new FileInfo(fileName);
            if (!file.Directory.Exists)
                file.Directory.Create();
            if (file.Exists)
                file.Delete();
            var fileBytes = EncryptionHelper.EncryptFile(ConvertImage(bitmap, format), Path.GetFileName(fileName));
            File.WriteAllBytes(fileName, fileBytes);
        }

        /// <summary>
        /// Draws img through a colour matrix that differs from identity only in the alpha scale.
        /// With 0.3, a pixel of alpha 255 becomes about 77. The caller owns the returned bitmap,
        /// and img is not disposed.
        /// </summary>
        public static Bitmap ChangeOpacity(Image img, float opacityvalue)
        {
            Bitmap bmp = new Bitmap(img.Width, img.Height);
            using (Graphics graphics = Graphics.FromImage(bmp))
            {
                ColorMatrix colormatrix = new ColorMatrix();
                colormatrix.Matrix33 = opacityvalue;
                ImageAttributes imgAttribute = new ImageAttributes();
                imgAttribute.SetColorMatrix(colormatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                graphics.DrawImage(img, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imgAttribute);
                graphics.Dispose();
            }
            return bmp;
        }

        public static Bitmap ResizeImage(Bitmap image, Size newSize)
        {
            // Scales to exactly newSize, so the aspect ratio is not kept unless newSize keeps it.
            return new Bitmap(image, newSize);
        }

        /// <summary>
        /// Encodes the bitmap in the given format and returns the bytes; the bitmap itself is not
        /// changed.
        /// </summary>
        public static byte[] ConvertImage(Bitmap image, ImageFormat format)
        {
            byte[] result = null;
            using (var mem = new MemoryStream())
            {
                image.Save(mem, format);
                result = mem.ToArray();
                mem.Close();
            }
            return result;
        }
    }
}
