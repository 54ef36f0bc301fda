/*
 * Staff visitor-details step for the museum, ending at its own admin confirmation page.
 */
namespace visitor_emanegment
{
    public class rb_visit_admin_museum : visitor_details
    {
        public rb_visit_admin_museum() : base("_museum", true, "RB-Confirmation-admin-museum.aspx", "Error.aspx") { }
    }
}
