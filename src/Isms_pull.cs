using System.Collections.Generic;
using System.ServiceModel;

namespace visitor_emanegment
{
    /// <summary>
    /// Service contract of sms_pull.svc: the SMS records after a given id.
    /// </summary>
    [ServiceContract]
    public interface Isms_pull
    {
        [OperationContract]
        List<sms_content> broadcast_sms(int ID);
    }
}
