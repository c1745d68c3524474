/*
 * Declares a readable and writable start and end timestamp pair for implementing types.
 */
using System;

namespace StoCombatLogHUD.Statistics
{
    public interface ITimestampProvider
    {
        DateTime StartTimeStamp { get; set; }
        DateTime EndTimeStamp { get; set; }    
    }
}
