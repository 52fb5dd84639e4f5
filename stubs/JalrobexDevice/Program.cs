// Stand-in for the Jalrobex TCF-S focuser: it plays the device on standard input and output,
// one command a line and one answer line each. Put it behind a pseudo-terminal with socat:
//   socat PTY,link=<port>,raw,echo=0,ignoreeof EXEC:"mono JalrobexDevice.exe"
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace JalrobexDevice
{
    class Program
    {
        const string model = "TCF-S";
        const string firmware = "3.1";
        const int maxSteps = 7000;
        const double stepSize = 2.0; // microns
        const int msPerStep = 1;

        static int position = 3500;
        static double temperature = 20.0;
        const double coefficient = 10.0; // steps per degree C
        static readonly Dictionary<string, string[]> displayChoices = new Dictionary<string, string[]>
        {
            { "TEMP", new[] { "C", "F", "K" } },
            { "POS", new[] { "STEPS", "MICRONS" } },
            { "BRIGHT", new[] { "LOW", "MEDIUM", "HIGH", "ON", "OFF" } },
        };
        static readonly Dictionary<string, string> display = new Dictionary<string, string>();
        static bool probeOn = true;
        static bool tempComp;
        static bool asleep;

        static void Main()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.Out.Write(Answer(line.Trim()) + "\n");
                Console.Out.Flush();
            }
        }

        static string Answer(string command)
        {
            string[] words = command.Split(' ');
            if (words[0] == "SETTEMP" && words.Length == 2)
            {
                double now = double.Parse(words[1], CultureInfo.InvariantCulture);
                if (tempComp)
                    position = Math.Max(0, Math.Min(maxSteps, position + (int)Math.Round((now - temperature) * coefficient)));
                temperature = now;
                return "OK";
            }
            if (asleep)
            {
                if (command != "WAKE")
                    return "SLEEPING";
                asleep = false;
                return "OK";
            }
            switch (command)
            {
                case "CONNECT":
                    tempComp = false;
                    return "OK";
                case "RELEASE":
                    return "OK";
                case "INFO":
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", model, firmware, maxSteps, stepSize);
                case "POS":
                    return position.ToString(CultureInfo.InvariantCulture);
                case "TEMP":
                    return temperature.ToString(CultureInfo.InvariantCulture);
                case "COEF":
                    return coefficient.ToString(CultureInfo.InvariantCulture);
                case "TEMPCOMP ON":
                    if (!probeOn)
                        return "ERR";
                    tempComp = true;
                    return "OK";
                case "TEMPCOMP OFF":
                    tempComp = false;
                    return "OK";
                case "SLEEP":
                    tempComp = false;
                    asleep = true;
                    return "OK";
                case "PROBE ON":
                case "PROBE OFF":
                    probeOn = command == "PROBE ON";
                    return "OK";
            }
            if (words[0] == "DISPLAY" && words.Length == 3 && displayChoices.ContainsKey(words[1]) && Array.IndexOf(displayChoices[words[1]], words[2]) >= 0)
            {
                display[words[1]] = words[2];
                return "OK";
            }
            int target;
            if (words[0] == "GOTO" && words.Length == 2 && int.TryParse(words[1], out target) && target >= 0 && target <= maxSteps)
            {
                Thread.Sleep(Math.Abs(target - position) * msPerStep);
                position = target;
                return position.ToString(CultureInfo.InvariantCulture);
            }
            return "ERR";
        }
    }
}
