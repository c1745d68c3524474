/*
 * Reads one setting at a time from an XML file. Each property read reloads the file and returns
 * the text of the single element, anywhere under the root, whose name matches an enum member.
 * Nothing is cached, so a change to the file shows up on the next read.
 */
using System.Linq;
using System.Xml.Linq;

namespace StoCombatLogHUD.Configuration
{
    public class MainConfiguration
    {
        #region Private Fields

        private const string ConfigFilePath = "Content/Configuration.xml";

        #endregion



        #region Public Properties

        public string CombatLogPath 
        {
            get
            {
                return GetSettingsValue(Settings.CombatLogPath);
            }
        }

        #endregion



        #region Private Methods

        private static string GetSettingsValue(Settings setting)
        {
            var document = XDocument.Load(ConfigFilePath);

            if (document.Root == null)
            {
                throw new System.IO.FileNotFoundException("Cannot find configuration file");
            }

            // SingleOrDefault throws if two or more elements share the setting's name. A missing
            // element gives null, which is reported below.
            var settingsElement = document.Root.Descendants().SingleOrDefault(element => element.Name == setting.ToString());
            if (settingsElement == null)
            {
                throw new System.IO.FileNotFoundException(string.Format("Could not find setting \"{0}\" inside configuration file.", setting));
            }
            return settingsElement.Value;
        }

        #endregion



        #region Private Types

        private enum Settings
        {
            CombatLogPath
        }

        #endregion
    }
}
