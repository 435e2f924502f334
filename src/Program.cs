using System;
using System.Windows.Threading;

namespace Global.Classes
{
    /// <summary>
    /// The start: runs one task from the command line, waits for it on the dispatcher and prints
    /// its outcome. Exits 0 when Result is true, 1 when false, 2 on wrong arguments.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            UInt32 uiFailcount = 0;
            UInt32 uiDelaytime = 0;
            bool bFromTxt = (args.Length > 0) && (args[0] == "READ_FW_FROMTXT");                                            // Only this mode takes FILENAME.
            if ((args.Length != (bFromTxt ? 6 : 5)) || !Enum.IsDefined(typeof(CMDTask_Prototype.TASK_MODE), args[0])
                || !UInt32.TryParse(args[3], out uiFailcount) || !UInt32.TryParse(args[4], out uiDelaytime))
            {
                Console.Error.WriteLine("Usage: MODE LOCATION COMMAND FAILCOUNT DELAY [FILENAME]   MODE: "
                    + string.Join(" | ", Enum.GetNames(typeof(CMDTask_Prototype.TASK_MODE))) + "; FILENAME with READ_FW_FROMTXT alone");
                return 2;
            }
            CMDTask_Prototype.TASK_MODE Mode = (CMDTask_Prototype.TASK_MODE)Enum.Parse(typeof(CMDTask_Prototype.TASK_MODE), args[0]);

            CMDTask_Prototype CmdTask = new CMDTask();
            if (bFromTxt)
            {
                CmdTask.Task_Initialization(args[1], args[2], args[5], uiFailcount, uiDelaytime);
            }
            else
            {
                CmdTask.Task_Initialization(Mode, args[1], args[2], uiFailcount, uiDelaytime);
            }
            WaitForTask(CmdTask);

            Console.WriteLine("Result: " + CmdTask.Result);
            if ((Mode == CMDTask_Prototype.TASK_MODE.READ_FW_WITH_DEVCON) || bFromTxt)
            {
                // One version slot per command of the chain, or the single slot of file mode.
                int iNumOfSlot = bFromTxt ? 1 : args[2].Split(new string[] { "&&" }, StringSplitOptions.None).Length;
                for (int i = 0; i != iNumOfSlot; i++)
                {
                    Console.WriteLine("FW[" + i + "]: " + CmdTask[i]);
                }
            }
            Environment.Exit(CmdTask.Result ? 0 : 1);                                                                      // Mono's shutdown can hang after the dispatcher and a child process were used.
            return 0;
        }

        internal static void WaitForTask(CMDTask_Prototype CmdTask)                                                        // Run the dispatcher until the task is completed.
        {
            DispatcherFrame Frame = new DispatcherFrame();
            DispatcherTimer Poll = new DispatcherTimer();
            Poll.Interval = TimeSpan.FromMilliseconds(50);
            Poll.Tick += (sender, e) =>
            {
                if (CmdTask.Completed)
                {
                    Poll.Stop();
                    Frame.Continue = false;
                }
            };
            Poll.Start();
            Dispatcher.PushFrame(Frame);
        }
    }
}
