/*
 * Staff visitor-details step for the main site, ending at the admin confirmation page.
 */
namespace visitor_emanegment
{
    public class norsatix_visit_admin : visitor_details
    {
        public norsatix_visit_admin() : base("", true, "RB_Confirmation_admin.aspx", "Error.aspx") { }
    }
}
