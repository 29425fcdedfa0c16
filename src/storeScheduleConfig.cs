/*
 * Store schedule entry: which bundle runs, starting on a given day, hour and minute, for a
 * duration in hours.
 */
using UnityEngine;

public class storeScheduleConfig : IUniqueId
{
    public storeScheduleConfig () {}
    public string uniqueID { get; set; }
    public int bundleID { get; set; }
    public int durationHour { get; set; }
    public int startDay { get; set; }
    public int startHour { get; set; }
    public int startMinute { get; set; }

}
