/*
 * Starts the game's Game.dll under dotnet with a data directory and seed 1, writes the whole
 * command script to its standard input, and returns standard output followed by standard error.
 * LastScreen then cuts a single block out of that text.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
    /// <summary>Boots the game as the README's start command does, types the commands and returns what it printed.</summary>
    public static class GameRun
    {
        public static string NewDataDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Run(string commands, string dataDir = null, params string[] extraArgs)
        {
            dataDir ??= NewDataDir();
            var dll = Path.Combine(AppContext.BaseDirectory, "Game.dll");
            var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            psi.ArgumentList.Add(dll);
            psi.ArgumentList.Add("--data");
            psi.ArgumentList.Add(dataDir);
            psi.ArgumentList.Add("--seed");
            psi.ArgumentList.Add("1");
            foreach (var a in extraArgs) psi.ArgumentList.Add(a);
            using var p = Process.Start(psi);
            // Standard error is read in the background while standard output is read to its end,
            // so a full error pipe cannot stall the game.
            var err = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(commands.Replace("\r", "") + "\n");
            p.StandardInput.Close();
            var output = p.StandardOutput.ReadToEnd();
            // 300000 ms is five minutes; on timeout the process tree is killed and the output so
            // far becomes the exception message.
            if (!p.WaitForExit(300000)) { p.Kill(true); throw new TimeoutException(output); }
            return output + err.Result;
        }

        /// <summary>The output of the last `screen` command in a run.</summary>
        public static string LastScreen(string output)
        {
            int i = output.LastIndexOf("> screen", StringComparison.Ordinal);
            if (i < 0) return "";
            // The block runs from the last "> screen" to the next "\n> " prompt, or to the end
            // when none follows; with no screen command at all it is empty.
            int j = output.IndexOf("\n> ", i + 1, StringComparison.Ordinal);
            return j < 0 ? output.Substring(i) : output.Substring(i, j - i);
        }
    }
}
