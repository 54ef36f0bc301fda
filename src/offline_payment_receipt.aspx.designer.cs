namespace visitor_emanegment
{
    public partial class offline_payment_receipt
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Image imgEmblem;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Label lblPaymentReceipt;
        protected global::System.Web.UI.WebControls.Label lbl_reg_no;
        protected global::System.Web.UI.WebControls.Label lblPaymentDateTime;
        protected global::System.Web.UI.WebControls.Label lbl_visitor_name;
        protected global::System.Web.UI.WebControls.Label lblVisitDate;
        protected global::System.Web.UI.WebControls.Label lblVisitSlot;
        protected global::System.Web.UI.WebControls.Label lbl_pay_mode;
        protected global::System.Web.UI.WebControls.Label lblNoOfAdults;
        protected global::System.Web.UI.WebControls.Label lblAmtForAdults;
        protected global::System.Web.UI.WebControls.Label lblNoOfChild;
        protected global::System.Web.UI.WebControls.Label lblAmtForChild;
        protected global::System.Web.UI.WebControls.Label lblTotalVisitors;
        protected global::System.Web.UI.WebControls.Label lblTotalAmt;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPrint;
        protected global::System.Web.UI.WebControls.LinkButton lnkEmail;
        protected global::System.Web.UI.WebControls.LinkButton lnkSms;
        protected global::System.Web.UI.WebControls.Label lblMsg;
    }
}
