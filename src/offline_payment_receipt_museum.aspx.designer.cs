namespace visitor_emanegment
{
    public partial class offline_payment_receipt_museum
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Image imgEmblem;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.Label Label3;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.Label lblPaymentReceipt;
        protected System.Web.UI.WebControls.Label lbl_reg_no;
        protected System.Web.UI.WebControls.Label lblPaymentDateTime;
        protected System.Web.UI.WebControls.Label lbl_visitor_name;
        protected System.Web.UI.WebControls.Label lblVisitDate;
        protected System.Web.UI.WebControls.Label lblVisitSlot;
        protected System.Web.UI.WebControls.Label lbl_pay_mode;
        protected System.Web.UI.WebControls.Label lblNoOfAdults;
        protected System.Web.UI.WebControls.Label lblAmtForAdults;
        protected System.Web.UI.WebControls.Label lblNoOfChild;
        protected System.Web.UI.WebControls.Label lblAmtForChild;
        protected System.Web.UI.WebControls.Label lblTotalVisitors;
        protected System.Web.UI.WebControls.Label lblTotalAmt;
        protected System.Web.UI.WebControls.Label Label4;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divPrint;
        protected System.Web.UI.WebControls.LinkButton lnkEmail;
        protected System.Web.UI.WebControls.LinkButton lnkSms;
        protected System.Web.UI.WebControls.Label lblMsg;
    }
}
