/*
 * Creates a person with a new Id and opens the Capturer dialog for a new, unnamed finger. On OK,
 * it adds the captured finger to the person, saves its image through ImageHelper and prints the
 * path where it was stored. Any other dialog result prints a cancel message and ends the program.
 */
using FingerprintReader;
using FingerprintReader.Helpers;
using FingerprintReader.Models;
using System;
using System.IO;
using System.Windows.Forms;

namespace CaptureFinger
{
    /// <summary>
    /// The calling program's part: capture a new finger of a new person and keep it.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms dialogs need a single-threaded apartment on the thread that shows them.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var person = new PersonModel { Id = Guid.NewGuid() };

            using (var capturer = new Capturer())
            {
                capturer.SetFinger(new FingerModel { Id = Guid.NewGuid() });

                if (capturer.ShowDialog() != DialogResult.OK)
                {
                    Console.WriteLine("Geannuleerd");
                    return;
                }

                var finger = capturer.GetFinger();
                person.Fingers.Add(finger);
                ImageHelper.SaveFinger(person, finger);

                Console.WriteLine(string.Format("{0} bewaard in {1}", finger.Name, Path.Combine(SettingsHelper.ApplicationFingerImagesPath, person.Id.ToString(), finger.Id + ".png")));
            }
        }
    }
}
