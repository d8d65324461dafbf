/*
 * Runs Launcher.dll as a child process for each session and feeds it semicolon-separated commands
 * on standard input. The screen dumps it prints to standard output are parsed for widget texts and
 * dB levels. Every test instance gets its own temporary folder holding the HOME directory and a
 * one-second 1 kHz raw input file, and Dispose deletes that folder. The tests cover measuring,
 * storing a file, exiting, a refused permission, an unreadable input and a setup carried over to
 * the next start.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZALRERIX.Applications.Tests
{
    /// <summary>
    /// The app as the launcher hosts it: each session is its own process, with its own HOME and
    /// microphone input, driven by the launcher's commands.
    /// </summary>
    public class LauncherTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own folder.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("launcher").FullName;
        private readonly string home;
        private readonly string input;

        public LauncherTests()
        {
            home = Directory.CreateDirectory(Path.Combine(folder, "home")).FullName;
            input = Path.Combine(folder, "1khz.raw");
            // Amplitude 16384 in 16-bit units: 81.28 dB, shown with the app's 22.8 dB correction.
            File.WriteAllBytes(input, SoundCardTests.SineBytes(0.5, 48000));
        }

        public void Dispose() => Directory.Delete(folder, true);

        private string Session(string commands, string microphone = null, bool deny = false, string locale = "C")
        {
            // The launcher runs from the test output directory, and --deny is added only when
            // asked for.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Launcher.dll")}\"" + (deny ? " --deny" : ""))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // HOME keeps Setup.dat inside the temporary folder, AAUDIO_INPUT picks the input file,
            // and LC_ALL sets the number format, which is "C" unless a test passes another.
            start.Environment["HOME"] = home;
            start.Environment["AAUDIO_INPUT"] = microphone ?? input;
            start.Environment["LC_ALL"] = locale;
            using Process process = Process.Start(start);
            // Standard error is drained asynchronously so the child cannot block on a full pipe
            // while stdout is read to its end.
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginErrorReadLine();
            // Each command goes on its own line, and closing input ends the session's command
            // list.
            process.StandardInput.Write(commands.Replace(";", "\n") + "\n");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            // A session that runs past 60 s fails the test.
            Assert.True(process.WaitForExit(60000));
            return output;
        }

        /// <summary>
        /// Matches the pattern, whitespace and an optional quote, then takes the number before "
        /// dB"; a comma becomes a dot, so "104,1 dB" under a German locale reads as 104.1.
        /// </summary>
        private static double Level(string text, string pattern) =>
            double.Parse(Regex.Match(text, pattern + @"\s+""?(-?[0-9.,]+) dB").Groups[1].Value.Replace(',', '.'), CultureInfo.InvariantCulture);

        [Fact]
        public void MeasureStoreAndExit()
        {
            string store = Directory.CreateDirectory(Path.Combine(folder, "store")).FullName;
            // A stored file's number follows the highest one in the folder; other names count as 0.
            File.WriteAllText(Path.Combine(store, "Measurement7.txt"), "");
            File.WriteAllText(Path.Combine(store, "Measurement2.txt"), "");
            File.WriteAllText(Path.Combine(store, "Measurements.txt"), "");
            string screen = Session($"screen;item listViewDevices 0;wait 4;screen;tap buttonSwap;tap buttonSwap;screen;tap buttonSwap;screen;tap labelFolder;folder {store};tap buttonStore;wait 2;tap buttonExit;tap buttonExitYes;screen;quit");
            // Five screen commands give five dumps, each starting at the root layout.
            string[] screens = screen.Split("layoutRoot RelativeLayout", StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(5, screens.Length);
            Assert.Contains("Built-in microphone", screens[0]);
            Assert.Contains("USB", screens[0]);
            Assert.DoesNotContain("Bluetooth", screens[0]);

            Assert.Contains("textViewSelect1 TextView \"LAS\"", screens[1]);
            // 81.28 dB plus the 22.8 dB correction gives about 104.08 dB, the centre of the first
            // two ranges.
            Assert.InRange(Level(screens[1], "textView12 TextView"), 103.5, 104.5);
            Assert.InRange(Level(screens[1], "textView22 TextView"), 103.8, 104.4);
            Assert.InRange(Level(screens[1], "textView42 TextView"), 107, 107.8);
            Assert.Matches("Elapsed time: [1-9]", screens[1]);

            // SWAP: the 1/3-octave view, the octave view after two taps, then the FFT view, each
            // with its axes drawn as they appear.
            string bands = "texts=31.5,63,125,250,500,1 k,2 k,4 k,8 k";
            Assert.Matches("xAxis3 Xaxis .*" + bands, screens[1]);
            Assert.Matches("yAxis1 Yaxis .*texts=100,90,80,70,60,50,40,30,20", screens[2]);
            Assert.Matches("xAxis1 Xaxis .*" + bands, screens[2]);
            Assert.DoesNotContain("xAxis3", screens[2]);
            Assert.Matches("yAxisFft Yaxis .*texts=90,80,70,60,50,40,30,20,10", screens[3]);

            // The highest existing number is 7, so the store writes number 8.
            string stored = File.ReadAllText(Path.Combine(store, "Measurement8.txt"));
            Assert.InRange(Level(stored, "LAS"), 103.8, 104.4);
            // Five lines start with "1000 ", and each must show the 1 kHz level; the pattern
            // allows an optional " Hz".
            string[] lines1000 = stored.Split('\n').Where(line => line.TrimStart().StartsWith("1000 ")).ToArray();
            Assert.Equal(5, lines1000.Length);
            Assert.All(lines1000, line => Assert.InRange(Level(line, "1000(?: Hz)?"), 103.6, 104.6));

            // Back at the device list, with the setup saved.
            Assert.Contains("listViewDevices", screens[4]);
            Assert.DoesNotContain("layoutMain", screens[4]);
            // Exiting writes the setup into the HOME that the session was given.
            Assert.True(File.Exists(Path.Combine(home, "Setup.dat")));
        }

        [Fact]
        public void RefusedPermissionFinishesTheActivity()
        {
            // With --deny the output must contain "finished".
            Assert.Contains("finished", Session("screen", deny: true));
        }

        [Fact]
        public void UnreadableInputLeavesTheDeviceList()
        {
            // missing.raw is never written, so the input cannot be read.
            string screen = Session("item listViewDevices 0;wait 1;screen;quit", Path.Combine(folder, "missing.raw"));
            Assert.Contains("listViewDevices", screen);
            Assert.DoesNotContain("layoutMain", screen);
        }

        [Fact]
        public void SavedSetupComesBackAtTheNextStart()
        {
            // This first session only writes the setup, which the second session then reads back.
            Session("item listViewDevices 0;wait 1;tap textViewSelect1;tap viewLZF;type systemGain 1.5;tap buttonExit;tap buttonExitYes;quit");
            // The gain comes back as typed under a locale with a decimal comma, and adds 1.5 dB.
            string screen = Session("item listViewDevices 0;wait 3;screen;quit", locale: "de_DE.UTF-8");
            Assert.Contains("textViewSelect1 TextView \"LZF\"", screen);
            Assert.Contains("systemGain MyEditText \"1.5\"", screen);
            // 104.08 + 1.5 ≈ 105.58 dB, inside 104.5 to 106.
            Assert.InRange(Level(screen, "textView12 TextView"), 104.5, 106);
        }
    }
}
