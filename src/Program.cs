/*
 * Entry point: runs Main inside a using so it is disposed after Run returns, and turns any
 * exception that escapes into a message box showing its message, after which the process ends.
 */
using System;
using System.Windows.Forms;

namespace StoCombatLogHUD
{
    public static class Program
    {
        private static readonly Action RunGame = () =>
        {
            using (var game = new Main())
            {
                game.Run();
            }
        };

        [STAThread]
        private static void Main()
        {
            HandleAllExceptions(RunGame);
        }

        private static void HandleAllExceptions(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception ex)
            {
                MessageBox.Show("An Exception Occured: \n\n" + ex.Message);
            }
        }
    }
}
