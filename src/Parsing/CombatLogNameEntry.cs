/*
 * Holds the display name and internal name of one log participant or event.
 */
namespace StoCombatLogHUD.Parsing
{
    public class CombatLogNameEntry
    {
        public string DisplayName { get; set; }

        public string InternalName { get; set; }
    }
}
