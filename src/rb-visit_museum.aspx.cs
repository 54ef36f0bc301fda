/*
 * Citizens' museum visitor-details step, reading _museum session keys and then going to
 * payment.aspx.
 */
namespace visitor_emanegment
{
    public class rb_visit_museum : visitor_details
    {
        public rb_visit_museum() : base("_museum", false, "payment.aspx", "lansavia_museum.aspx") { }
    }
}
