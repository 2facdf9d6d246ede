/*
 * Finds a PowerShell update script in the settings folder beside the executable, sets
 * DisableSelfUpdate back to 0 in the ini file, then starts the script hidden without waiting for
 * it. If the script is missing, an error box is shown and nothing else runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace L2FreeBot {
    internal static class L2UpdaterLauncher {
        [STAThread]
        static void Main() {
            var exeDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var settingsDir = Path.Combine(exeDir, "settings");
            var ps1 = Path.Combine(settingsDir, "L2Updater.ps1");

            if (!File.Exists(ps1)) {
                MessageBox.Show("Missing file:\n" + ps1, "L2FreeBot Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Ensure _settings.ini allows auto-update (DisableSelfUpdate=1 is switched back to 0)
            EnsureSelfUpdateEnabled(settingsDir);

            StartUpdater(settingsDir, ps1);
        }

        static void EnsureSelfUpdateEnabled(string settingsDir) {
            try {
                var iniPath = Path.Combine(settingsDir, "_settings.ini");
                if (!File.Exists(iniPath)) return;
                var text = File.ReadAllText(iniPath);
                // The multiline, case-insensitive pattern changes only a value of exactly 1
                // followed by blanks to line end (a trailing carriage return counts as blank), so
                // "DisableSelfUpdate = 1" becomes "DisableSelfUpdate = 0" while 10 stays.
                var newText = System.Text.RegularExpressions.Regex.Replace(text,
                    @"(?im)^(DisableSelfUpdate\s*=\s*)1(?=[^\S\n]*$)",
                    "${1}0");
                // The file is rewritten only on a change, and any read or write error is ignored.
                if (!string.Equals(text, newText, StringComparison.Ordinal)) {
                    File.WriteAllText(iniPath, newText);
                }
            } catch { }
        }

        static void StartUpdater(string workDir, string ps1) {
            var psi = new ProcessStartInfo {
                FileName = "powershell.exe",
                Arguments = "-NoProfile -ExecutionPolicy Bypass -WindowStyle Hidden -Sta -File \"" + ps1 + "\"",
                WorkingDirectory = workDir,
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardInput = true
            };

            var proc = Process.Start(psi);
            if (proc != null) {
                // Closing the redirected input means the script's reads from standard input end
                // instead of waiting.
                try { proc.StandardInput.Close(); } catch { }
            }
        }
    }
}
