using System;

namespace StoCombatLogHUD.Statistics
{
    public class StatisticsEntry
    {
        public Double TotalValue { get; set; }

        public Double ValuePerSecond
        {
            get
            {
                // The cast truncates, so any total between -1 and 1 (for example 0.7) reports a
                // rate of 0.
                if ((Int32)this.TotalValue == 0) return 0;
                // Equal start and end ticks would make the divisor zero.
                if (TimestampProvider.StartTimeStamp.Ticks == TimestampProvider.EndTimeStamp.Ticks) return 0;
                // For example, a total of 600 over 30 seconds gives 20.
                return this.TotalValue / (TimestampProvider.EndTimeStamp - TimestampProvider.StartTimeStamp).TotalSeconds;
            }
        }

        public ITimestampProvider TimestampProvider { get; set; }

        public StatisticsEntry(ITimestampProvider timestampProvider)
        {
            this.TimestampProvider = timestampProvider;
        }
    }
}
