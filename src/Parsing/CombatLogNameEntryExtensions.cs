/*
 * Recognises players by an '@' in the internal name and extracts their name.
 */
using System.Linq;

namespace StoCombatLogHUD.Parsing
{
    public static class CombatLogNameEntryExtensions
    {
        public static bool IsPlayerName(this CombatLogNameEntry nameEntry)
        {
            return nameEntry.InternalName.Contains("@");
        }

        public static string GetActualName(this CombatLogNameEntry nameEntry)
        {
            // Drops the text up to the first space, joins the remaining parts without spaces and
            // keeps what precedes the first ']'. For example, "a b c]d" gives "bc", and a name
            // with no space gives an empty string.
            if (IsPlayerName(nameEntry))
            {
                return (nameEntry.InternalName
                    .Split(' ')
                    .Skip(1)
                    .Aggregate(string.Empty, (name, part) => name + part)
                    .Split(']')).First();
            }
            return nameEntry.DisplayName;
        }
    }
}
