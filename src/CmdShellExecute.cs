using System.Diagnostics;
using System.Threading;

namespace Global.Classes
{
    /// <summary>
    /// Runs one command chain with "cmd.exe /c" on a worker thread, so the dispatcher thread can
    /// poll IsCompleted and then read Output and Result.
    /// </summary>
    class CmdShellExecute
    {
        private volatile bool bCompleted = true;                                                                            // Written last, after sOutput and bResult.
        private string sOutput = "";                                                                                        // Standard output of the last CMD.
        private bool bResult;                                                                                               // True when the last CMD exited with code 0.

        public bool IsCompleted
        {
            get
            {
                return this.bCompleted;
            }
        }

        public string Output
        {
            get
            {
                return this.sOutput;
            }
        }

        public bool Result
        {
            get
            {
                return this.bResult;
            }
        }

        public void ExecuteCmd(string sCMD)                                                                                 // Start the CMD and return at once.
        {
            this.bCompleted = false;
            Thread Worker = new Thread(() => this.RunShell(sCMD));
            Worker.IsBackground = true;
            Worker.Start();
        }

        private void RunShell(string sCMD)                                                                                  // Run the CMD to its end on the worker thread.
        {
            ProcessStartInfo StartInfo = new ProcessStartInfo("cmd.exe", "/c " + sCMD);
            StartInfo.UseShellExecute = false;
            StartInfo.RedirectStandardOutput = true;
            StartInfo.CreateNoWindow = true;

            using (Process Shell = Process.Start(StartInfo))
            {
                this.sOutput = Shell.StandardOutput.ReadToEnd();
                Shell.WaitForExit();
                this.bResult = (Shell.ExitCode == 0);
            }
            this.bCompleted = true;
        }
    }
}
