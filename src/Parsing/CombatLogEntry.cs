/*
 * Represents one combat log line and converts it to and from text. FromString splits on "::" and
 * "," and expects exactly 13 fields: the timestamp, four display and internal name pairs, the
 * type, the flags, the magnitude and the base magnitude. ToString writes the same layout, so an
 * entry whose names contain no commas round-trips, except that the timestamp keeps only tenths of
 * a second.
 */
using System;
using System.Globalization;

namespace StoCombatLogHUD.Parsing
{
    public class CombatLogEntry
    {
        private const string TimeStampFormat = "yy:MM:dd:HH:mm:ss.f";

        [Flags]
        public enum CombatFlags
        {
            /// <summary>
            /// Any is the value for a plain entry; ToString writes an empty flag field for it. It
            /// has no bit of its own, so every entry matches HasFlag(Any).
            /// </summary>
            Any = 0,
            Miss = 2,
            Immune = 4,
            Critical = 8,
            Kill = 16,
        }

        public DateTime Timestamp { get; set; }

        public CombatLogNameEntry Owner { get; set; }

        public CombatLogNameEntry Source { get; set; }

        public CombatLogNameEntry Target { get; set; }

        public CombatLogNameEntry Event { get; set; }

        public string Type { get; set; }

        public CombatFlags Flags { get; set; }

        public double Magnitute { get; set; }

        public double BaseMagnitude { get; set; }

        public override string ToString()
        {
            // Combined flags print as "Critical, Kill" and are written as "Critical|Kill" so they
            // add no extra comma fields; Any is written as an empty field. Numbers use the
            // invariant culture, so the decimal separator is always a period.
            return Timestamp.ToString(TimeStampFormat, CultureInfo.InvariantCulture) + "::"
                + Owner.DisplayName + "," + Owner.InternalName + ","
                + Source.DisplayName + "," + Source.InternalName + ","
                + Target.DisplayName + "," + Target.InternalName + ","
                + Event.DisplayName + "," + Event.InternalName + ","
                + Type + ","
                + (Flags != CombatFlags.Any ? Flags.ToString().Replace(", ", "|") : string.Empty) + ","
                + Magnitute.ToString(CultureInfo.InvariantCulture) + ","
                + BaseMagnitude.ToString(CultureInfo.InvariantCulture);
        }

        public static CombatLogEntry FromString(string str)
        {
            var splited = str.Split(new[] { "::", "," }, StringSplitOptions.None);
            // A name containing a comma or "::" shifts the field count, and such a line is
            // rejected here.
            if (splited.Length != 13)
            {
                throw new FormatException();
            }

            CombatFlags flags;
            // The '|' separators are turned back into commas, the form Enum.TryParse accepts for
            // combined flags; an empty or unrecognised field falls back to Any instead of failing.
            if (!Enum.TryParse(splited[10].Replace('|', ','), out flags))
            {
                flags = CombatFlags.Any;
            }

            // ParseExact and double.Parse still throw FormatException on a malformed timestamp or
            // magnitude.
            return new CombatLogEntry
            {
                Timestamp = DateTime.ParseExact(splited[0], TimeStampFormat, CultureInfo.InvariantCulture),
                Owner = new CombatLogNameEntry
                {
                    DisplayName = splited[1],
                    InternalName = splited[2]
                },
                Source = new CombatLogNameEntry
                {
                    DisplayName = splited[3],
                    InternalName = splited[4]
                },
                Target = new CombatLogNameEntry
                {
                    DisplayName = splited[5],
                    InternalName = splited[6]
                },
                Event = new CombatLogNameEntry
                {
                    DisplayName = splited[7],
                    InternalName = splited[8]
                },
                Type = splited[9],
                Flags = flags,
                Magnitute = double.Parse(splited[11], CultureInfo.InvariantCulture),
                BaseMagnitude = double.Parse(splited[12], CultureInfo.InvariantCulture),
            };
        }
    }
}
