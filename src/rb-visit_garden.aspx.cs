/*
 * Citizens' garden visitor-details step, reading _garden session keys and then paying through
 * payementepay.aspx.
 */
namespace visitor_emanegment
{
    public class rb_visit_garden : visitor_details
    {
        public rb_visit_garden() : base("_garden", false, "payementepay.aspx", "lansavia_garden.aspx") { }
    }
}
