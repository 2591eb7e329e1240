/*
 * Data contracts for a tracking payload: Trackings holds a list of Tracking entries, each pairing
 * a tracking id with an activity id, plus a process space id and a server URL, under the
 * serialized names given.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Process
{
  [DataContract]
  internal class Tracking
  {
    [DataMember(Name = "trackingId")]
    public string TrackingId { get; set; }
    [DataMember(Name = "activityId")]
    public string ActivityId { get; set; }
  }
  [DataContract]
  internal class Trackings
  {
    [DataMember(Name = "trackings")]
    public List<Tracking> ListTracking { get; set; }
    [DataMember(Name = "processspaceId")]
    public string ProcessSpaceId { get; set; }
    [DataMember(Name = "apiServer")]
    public string ServerUrl { get; set; }
  }
}
