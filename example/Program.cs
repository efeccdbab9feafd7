/*
 * Plays the host's part for Camera2Demo: starts the stand-in engine's loop, builds the panel, then
 * reads one command a line from standard input. After each command one frame passes and the panel
 * is printed. quit, or the end of input, quits the loop and ends the program.
 */
using System;
using UnityEngine.UI;
using UnityStandIn;

namespace Evtebex.Camera2.Example
{
    public static class Program
    {
        /// <summary>
        /// This string is only the help text; Run's switch is what recognises commands, so a new
        /// command needs a case there and its name here.
        /// </summary>
        private const string Commands = "refresh, open, close, diagnostic, device N, resolution N, frames N, pause, resume, quit";
        /// <summary>
        /// This holds the Error text as last printed; it starts empty so the first Print writes the
        /// whole text.
        /// </summary>
        private static string _printedError = string.Empty;

        public static void Main()
        {
            StandInPlayer.Start();
            var panel = DemoPanel.Build();
            StandInPlayer.Frame();
            Print(panel);
            string line;
            // Trim applies only to the quit test, so a padded quit ends the loop, while quit
            // followed by another word goes to Run and is reported as unknown; null at end of
            // input also stops the loop, and both paths reach Quit.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // Runs of spaces yield no empty words; a blank line gives no words at all, which
                // Run treats as an unknown command.
                Run(panel, line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                StandInPlayer.Frame();
                Print(panel);
            }

            StandInPlayer.Quit();
        }

        private static void Run(DemoPanel panel, string[] words)
        {
            int number = 0;
            // This holds only for exactly two words with an integer second; otherwise number stays
            // 0 and the numbered cases are skipped, so "device x" falls to default, while "device
            // -1" parses and is rejected by Choose.
            bool numbered = words.Length == 2 && int.TryParse(words[1], out number);
            // The when guards send a wrong word count, such as "open now", to the default case.
            switch (words.Length == 0 ? "" : words[0])
            {
                case "refresh" when words.Length == 1: Click(panel.Refresh); break;
                case "open" when words.Length == 1: Click(panel.Open); break;
                case "close" when words.Length == 1: Click(panel.Close); break;
                case "diagnostic" when words.Length == 1: Click(panel.Diagnostic); break;
                case "device" when numbered: Choose(panel.Devices, number); break;
                case "resolution" when numbered: Choose(panel.Resolutions, number); break;
                case "frames" when numbered: StandInPlayer.Frames(number); break;
                case "pause" when words.Length == 1: StandInPlayer.Pause(true); break;
                case "resume" when words.Length == 1: StandInPlayer.Pause(false); break;
                default: Console.WriteLine("Unknown command. Commands: " + Commands); break;
            }
        }

        private static void Click(Button button)
        {
            if (button.interactable) button.onClick.Invoke();
            else Console.WriteLine(button.gameObject.name + " is not interactable.");
        }

        private static void Choose(Dropdown dropdown, int option)
        {
            // Interactability is checked before range; with three options, 0 to 2 are accepted and
            // "resolution 3" is reported as missing.
            if (!dropdown.interactable) Console.WriteLine(dropdown.gameObject.name + " is not interactable.");
            else if (option < 0 || option >= dropdown.options.Count) Console.WriteLine(dropdown.gameObject.name + " has no option " + option + ".");
            else dropdown.value = option;
        }

        private static void Print(DemoPanel panel)
        {
            Console.WriteLine("State: " + panel.State.text);
            Console.WriteLine("Info: " + panel.Info.text);
            PrintOptions(panel.Devices);
            PrintOptions(panel.Resolutions);
            Console.Write("Interactable:");
            foreach (var button in new[] { panel.Refresh, panel.Open, panel.Close, panel.Diagnostic })
            {
                if (button.interactable) Console.Write(" " + button.gameObject.name);
            }

            var texture = panel.Preview.texture;
            Console.WriteLine();
            Console.WriteLine(panel.Preview.enabled && texture != null
                ? "Preview: " + texture.name + " " + texture.width + "x" + texture.height
                : "Preview: hidden");
            // The demo keeps only the end of a long log, so the new lines start where the printed
            // text's end overlaps the current text.
            string error = panel.Error.text;
            // Example: printed "abcde", now "cdefg"; kept falls from 5 to 3, where "abcde" ends
            // with "cde", so only "fg" is written; unchanged text writes nothing, and unrelated
            // text is written whole.
            int kept = Math.Min(_printedError.Length, error.Length);
            while (kept > 0 && !_printedError.EndsWith(error.Substring(0, kept), StringComparison.Ordinal)) kept--;
            Console.Write(error.Substring(kept));
            _printedError = error;
            Console.WriteLine();
        }

        private static void PrintOptions(Dropdown dropdown)
        {
            Console.WriteLine(dropdown.gameObject.name + ":");
            for (int i = 0; i < dropdown.options.Count; i++)
            {
                // The selected index is marked with a leading arrow.
                Console.WriteLine((i == dropdown.value ? " > " : "   ") + i + " " + dropdown.options[i].text);
            }
        }
    }
}
