/*
 * Plain data holder for one SMS: an id, mobile number, message text and date.
 */
using System;

namespace visitor_emanegment
{
    public class sms_content
    {
        public string Id { get; set; }
        public string mob_no { get; set; }
        public string sms { get; set; }
        public DateTime sms_date { get; set; }
    }

}
