/*
 * Starts the built jtool.dll through dotnet as a child process for each Run, passing every
 * argument separately and the path of its own state file in JTOOL_STUB_STATE. The file name
 * carries a new GUID, so tests never share state, and Dispose deletes the file.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace jtool.Tests
{
    // Runs the built jtool as a user does, against the device stand-in with a state file of its own.
    sealed class Jtool : IDisposable
    {
        public readonly string State = Path.Combine(Path.GetTempPath(), "jtool-test-" + Guid.NewGuid().ToString("N") + ".state");

        public (int Exit, string Out, string Err) Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "jtool.dll"));
            foreach (string arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            start.Environment["JTOOL_STUB_STATE"] = State;
            using (Process process = Process.Start(start))
            {
                // Stderr is read asynchronously while stdout is read to its end, so neither pipe
                // can fill and block the child.
                var err = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output, err.Result);
            }
        }

        public void Dispose()
        {
            // File.Delete does not throw for a missing file, so disposing works even if no run
            // created the state.
            File.Delete(State);
        }
    }
}
