/*
 * Staff visitor-details step for the garden, saved through the _garden insert procedure.
 */
namespace visitor_emanegment
{
    public class rb_visit_admin_garden : visitor_details
    {
        public rb_visit_admin_garden() : base("_garden", true, "RB_Confirmation_admin.aspx", "Error.aspx") { }
    }
}
