/*
 * Defines the WCF service contract of visitor_info.svc and the data contract it returns. A caller
 * passes a registration number to GetDataLST and receives a list of visitor_info_member objects,
 * each serialized through its [DataMember] properties.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace visitor_emanegment
{
    /// <summary>
    /// Service contract of visitor_info.svc: today's paid, approved visitor for a registration
    /// number.
    /// </summary>
    [ServiceContract]
    public interface Ivisitor_info
    {
        /// <summary>
        /// The result is a list, so a caller should handle a list that is empty or holds more than
        /// one visitor.
        /// </summary>
        [OperationContract]
        List<visitor_info_member> GetDataLST(string registration_no);
    }

    /// <summary>
    /// One visitor as visitor_info.svc returns it; visit_type is "R" (visit) or "M" (museum).
    /// </summary>
    [DataContract]
    public class visitor_info_member
    {
        /// <summary>
        /// With no Name set on [DataMember], each property is serialized under its own name, so
        /// renaming a property changes the element name that existing clients read.
        /// </summary>
        [DataMember] public string name { get; set; }
        [DataMember] public string nationality { get; set; }
        [DataMember] public string address1 { get; set; }
        [DataMember] public string address2 { get; set; }
        [DataMember] public string state { get; set; }
        [DataMember] public string district { get; set; }
        [DataMember] public string passport_no { get; set; }
        [DataMember] public string tel_no { get; set; }
        [DataMember] public string mob_no { get; set; }
        [DataMember] public string email { get; set; }
        [DataMember] public string visitor_no { get; set; }
        [DataMember] public string visit_type { get; set; }
        /// <summary>
        /// name1 to name10 are ten separate string members rather than a collection, so each
        /// appears as its own element in the serialized data.
        /// </summary>
        [DataMember] public string name1 { get; set; }
        [DataMember] public string name2 { get; set; }
        [DataMember] public string name3 { get; set; }
        [DataMember] public string name4 { get; set; }
        [DataMember] public string name5 { get; set; }
        [DataMember] public string name6 { get; set; }
        [DataMember] public string name7 { get; set; }
        [DataMember] public string name8 { get; set; }
        [DataMember] public string name9 { get; set; }
        [DataMember] public string name10 { get; set; }
    }
}
