/*
 * Holds text fields for a recipient, copy, subject, location and body, plus two 64-bit time
 * values.
 */
using System;
using Newtonsoft.Json;


namespace OutlookHelper
{
    public class Parameter
    {
        public string recipient { get; set; }

        public string cc { get; set; }

        public string subject { get; set; }

        public string location { get; set; }

        public string body { get; set; }

        public Int64 startTime { get; set; }

        public Int64 endTime { get; set; }


    }
}
