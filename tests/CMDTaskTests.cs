using System;
using System.IO;
using Global.Classes;
using Xunit;

// The task sets the process-wide current directory, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CMDTaskTests
{
    private readonly string sDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

    private CMDTask_Prototype Run(CMDTask_Prototype.TASK_MODE Mode, string sCMD, UInt32 Failcount)
    {
        CMDTask_Prototype CmdTask = new CMDTask_Prototype();
        CmdTask.Task_Initialization(Mode, this.sDir, sCMD, Failcount, 0);
        Program.WaitForTask(CmdTask);
        Assert.True(CmdTask.Completed);
        return CmdTask;
    }

    [Fact]
    public void ExecuteCmd_RunsEveryCommandOfTheChain()
    {
        CMDTask_Prototype CmdTask = this.Run(CMDTask_Prototype.TASK_MODE.ONLY_EXECUTE_CMD, "echo one > a.txt && echo two >> a.txt", 0);

        Assert.True(CmdTask.Result);
        Assert.Equal(new[] { "one", "two" }, File.ReadAllLines(Path.Combine(this.sDir, "a.txt")));
    }

    [Fact]
    public void FailingChain_IsRunFailcountTimesMore_ThenResultFalse()
    {
        CMDTask_Prototype CmdTask = this.Run(CMDTask_Prototype.TASK_MODE.ONLY_EXECUTE_CMD, "echo run >> runs.txt && exit 3", 2);

        Assert.False(CmdTask.Result);
        Assert.Equal(3, File.ReadAllLines(Path.Combine(this.sDir, "runs.txt")).Length);
    }
}
