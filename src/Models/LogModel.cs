/*
 * An immutable pair of a time and a message, both fixed by the constructor.
 */
using System;

namespace FingerprintReader.Models
{
    public class LogModel
    {
        public LogModel(DateTime time, string message)
        {
            Time = time;
            Message = message;
        }

        public DateTime Time { get; private set; }

        public string Message { get; private set; }
    }
}
