// Local stand-in for the AjaxControlToolkit library (not the real one): the extenders the pages
// declare, with the properties they set. No client script: the extenders render nothing, and
// ModalPopupExtender shows or hides its popup panel on the server.
using System;
using System.ComponentModel;
using System.Web.UI;

namespace AjaxControlToolkit
{
    /// <summary>Base of the extenders: the id of the control that is extended.</summary>
    public abstract class ExtenderControlBase : Control
    {
        public string TargetControlID { get; set; }
    }

    /// <summary>Pop-up calendar for a date text box.</summary>
    public class CalendarExtender : ExtenderControlBase
    {
        public string Format { get; set; }
        public string PopupButtonID { get; set; }
        [TypeConverter(typeof(MarkupDateConverter))]
        public DateTime StartDate { get; set; }
    }

    /// <summary>Shows a validator's message beside its control.</summary>
    public class ValidatorCalloutExtender : ExtenderControlBase
    {
    }

    /// <summary>
    /// Modal pop-up. The popup panel stays on the server for the whole request, so the page loads and
    /// validates what was posted in it; it is hidden when the response is rendered unless Show() was
    /// called in that request.
    /// </summary>
    public class ModalPopupExtender : ExtenderControlBase
    {
        public string PopupControlID { get; set; }
        public string BackgroundCssClass { get; set; }
        public string OkControlID { get; set; }
        public string CancelControlID { get; set; }
        private bool shown;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.PreLoad += delegate { Popup().Visible = true; };
            Page.PreRender += delegate { if (!shown) Popup().Visible = false; };
        }

        public void Show()
        {
            shown = true;
            Popup().Visible = true;
        }

        public void Hide()
        {
            shown = false;
            Popup().Visible = false;
        }

        private Control Popup()
        {
            return NamingContainer.FindControl(PopupControlID);
        }
    }
}
