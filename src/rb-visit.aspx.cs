/*
 * Citizens' visitor-details step for the main site, which leads on to payment.aspx.
 */
namespace visitor_emanegment
{
    public class rb_visit : visitor_details
    {
        public rb_visit() : base("", false, "payment.aspx", "lansavia.aspx") { }
    }
}
