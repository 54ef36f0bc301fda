// Local stand-in for the AjaxControlToolkitPlus library (not the real one): the pop-up calendar
// with a date range that the slot pages declare. No client script: it renders nothing.
using System;
using System.ComponentModel;
using System.Web.UI;
using AjaxControlToolkit;

namespace AjaxControlToolkitPlus
{
    /// <summary>Pop-up calendar for a date text box, limited to MinimumDate..MaximumDate.</summary>
    public class CalendarExtenderPlus : Control
    {
        public string TargetControlID { get; set; }
        public string Format { get; set; }
        public string PopupButtonID { get; set; }
        [TypeConverter(typeof(MarkupDateConverter))]
        public DateTime MinimumDate { get; set; }
        [TypeConverter(typeof(MarkupDateConverter))]
        public DateTime MaximumDate { get; set; }
    }
}
