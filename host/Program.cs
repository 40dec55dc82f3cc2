// The start: builds the scene, then reads the host's commands, one a line, from standard input until
// its end or "quit". Log lines print as they happen.
using System;
using System.Globalization;

public static class Program
{
    public static void Main()
    {
        Scene scene = Scene.Build();
        Console.WriteLine("Ready. Commands: tap | wait S | click NAME [N] | scroll NAME V | screen | quit");
        string line;
        // ReadLine gives null at the end of input, which ends the loop the same way "quit" does. A
        // line with no words is skipped without running anything.
        while ((line = Console.ReadLine()) != null)
        {
            // Splitting on spaces and tabs with empty entries removed lets repeated or leading
            // whitespace through, so "  click   Play" still gives two words.
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            Run(scene, words);
        }
    }

    static void Run(Scene scene, string[] words)
    {
        float number;
        int index = 0;
        switch (words[0])
        {
            case "tap":
                scene.Tap();
                break;
            case "wait":
                // The invariant culture makes "2.5" mean two and a half seconds whatever the
                // machine's locale; any other word count or an unparsable number only prints the
                // hint.
                if (words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    scene.Wait(number);
                else
                    Console.WriteLine("wait needs a number of seconds, e.g. wait 2.5");
                break;
            case "click":
                // With two words the index stays 0. A third word must parse as an integer, and any
                // words after it are ignored.
                if (words.Length < 2 || (words.Length > 2 && !int.TryParse(words[2], out index)))
                    Console.WriteLine("click needs a button name and an optional index, e.g. click WatchAd 0");
                else if (!scene.Click(words[1], index))
                    Console.WriteLine("No button " + words[1] + (index > 0 ? " " + index : string.Empty) + " on screen");
                break;
            case "scroll":
                // Exactly three words are needed, and the value must lie from 0 to 1 inclusive.
                // "scroll LogScroll 1.5" is refused before the scene is touched.
                if (words.Length != 3 || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out number) || number < 0 || number > 1)
                    Console.WriteLine("scroll needs a scrollbar name and a value from 0 to 1, e.g. scroll LogScroll 0.5");
                else if (!scene.Scroll(words[1], number))
                    Console.WriteLine("No scrollbar " + words[1] + " on screen");
                break;
            case "screen":
                foreach (string text in scene.ScreenLines()) Console.WriteLine("  " + text);
                break;
            default:
                Console.WriteLine("Unknown command: " + words[0] + " (tap, wait S, click NAME [N], scroll NAME V, screen, quit)");
                break;
        }
    }
}
