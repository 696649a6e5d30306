/*
 * A person's Id and fingers; FingerCount reads zero, not an exception, when Fingers is set to
 * null.
 */
using System;
using System.Collections.Generic;

namespace FingerprintReader.Models
{
    public class PersonModel
    {
        public Guid Id { get; set; }

        public List<FingerModel> Fingers { get; set; } = new List<FingerModel>();

        public int FingerCount
        {
            get { return Fingers == null ? 0 : Fingers.Count; }
        }
    }
}
