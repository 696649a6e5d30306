using Newtonsoft.Json;
using System;
using System.Drawing;

namespace FingerprintReader.Models
{
    public class FingerModel
    {
        private Bitmap image;

        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Setting the image marks it changed, so ImageHelper saves it; Reset clears the mark. The
        /// image travels in the encrypted package, not in the JSON.
        /// </summary>
        [JsonIgnore]
        public Bitmap Image
        {
            get { return image; }
            set
            {
                image = value;
                IsImageChanged = true;
            }
        }

        [JsonIgnore]
        public bool IsImageChanged { get; private set; }

        public void Reset()
        {
            IsImageChanged = false;
        }
    }
}
