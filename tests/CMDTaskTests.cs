/*
 * Tests build CMDTask objects, start them through Task_Initialization and block in
 * Program.WaitForTask until Completed, then check Result, the version slots and the files the
 * commands left behind. Each test uses its own temporary directory as the command location. The
 * devcon commands read their device list from the file named by DEVCON_DEVICES, so every result
 * can be predicted from the three lines written in the constructor.
 */
using System;
using System.IO;
using Global.Classes;
using Xunit;

// The task sets the process-wide current directory, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CMDTaskTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own empty directory and
    /// files such as a.txt, runs.txt or fw.txt never carry over from another test.
    /// </summary>
    private readonly string sDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

    public CMDTaskTests()
    {
        // The devices that stubs/devcon sees.
        string sDevices = Path.Combine(this.sDir, "devices.txt");
        // Two lines share VID_1234, so a wildcard on that vendor alone matches two devices; the
        // REV field holds the revision the READ_FW tests expect, e.g. REV_1A2B gives "1A2B".
        File.WriteAllLines(sDevices, new[] { @"USB\VID_1234&PID_5678&REV_0102 Arm", @"USB\VID_1234&PID_5679&REV_0200 Gripper", @"USB\VID_0A0B&PID_0C0D&REV_1A2B Hub" });
        Environment.SetEnvironmentVariable("DEVCON_DEVICES", sDevices);
    }

    private CMDTask_Prototype Run(CMDTask_Prototype.TASK_MODE Mode, string sCMD, UInt32 Failcount)
    {
        CMDTask_Prototype CmdTask = new CMDTask();
        // Delay 0 lets any reruns follow at once.
        CmdTask.Task_Initialization(Mode, this.sDir, sCMD, Failcount, 0);
        return this.WaitUntilCompleted(CmdTask);
    }

    private CMDTask_Prototype RunFromTxt(string sCMD)
    {
        CMDTask_Prototype CmdTask = new CMDTask();
        // Failcount 0, so the chain runs just once.
        CmdTask.Task_Initialization(this.sDir, sCMD, "fw.txt", 0, 0);
        return this.WaitUntilCompleted(CmdTask);
    }

    private CMDTask_Prototype WaitUntilCompleted(CMDTask_Prototype CmdTask)
    {
        // Pumps the dispatcher, polling every 50 ms; a task that never completes would hang the
        // test here.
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
    public void ExecuteCmd_NullLocation_RunsInTheCurrentDirectory()
    {
        Directory.SetCurrentDirectory(this.sDir);
        CMDTask_Prototype CmdTask = new CMDTask();
        CmdTask.Task_Initialization(CMDTask_Prototype.TASK_MODE.ONLY_EXECUTE_CMD, null, "echo one > a.txt", 0, 0);
        this.WaitUntilCompleted(CmdTask);

        Assert.True(CmdTask.Result);
        Assert.True(File.Exists(Path.Combine(this.sDir, "a.txt")));
    }

    [Fact]
    public void FailingChain_IsRunFailcountTimesMore_ThenResultFalse()
    {
        // Every run appends one line and then exits with code 3, so with Failcount 2 the first run
        // plus two reruns leave three lines.
        CMDTask_Prototype CmdTask = this.Run(CMDTask_Prototype.TASK_MODE.ONLY_EXECUTE_CMD, "echo run >> runs.txt && exit 3", 2);

        Assert.False(CmdTask.Result);
        Assert.Equal(3, File.ReadAllLines(Path.Combine(this.sDir, "runs.txt")).Length);
    }

    [Theory]
    [InlineData(@"USB\VID_1234&PID_5678*", true)]
    [InlineData(@"USB\VID_1234*", false)]                                                                                   // Matches two devices.
    public void FindDevice_IsTrueOnlyWhenEachCommandFindsOneDevice(string sSecondPattern, bool bExpected)
    {
        // The first pattern matches only the Hub; the second matches either the Arm alone or both
        // the Arm and the Gripper.
        CMDTask_Prototype CmdTask = this.Run(CMDTask_Prototype.TASK_MODE.FIND_DEVICE_WITH_DEVCON, @"devcon find ""USB\VID_0A0B&PID_0C0D*"" && devcon find """ + sSecondPattern + @"""", 0);

        Assert.Equal(bExpected, CmdTask.Result);
    }

    [Fact]
    public void ReadFWWithDevcon_ReadsEachRevisionInCommandOrder()
    {
        CMDTask_Prototype CmdTask = this.Run(CMDTask_Prototype.TASK_MODE.READ_FW_WITH_DEVCON, @"devcon hwids ""USB\VID_0A0B&PID_0C0D*"" && devcon hwids ""USB\VID_1234&PID_5678*""", 0);

        Assert.True(CmdTask.Result);
        Assert.Equal("1A2B", CmdTask[0]);
        Assert.Equal("0102", CmdTask[1]);
    }

    [Fact]
    public void ReadFWWithDevcon_AbsentDevice_ResultFalse_OtherRevisionStillRead()
    {
        // The device for slot 0 is absent, yet slot 1 is still read.
        CMDTask_Prototype CmdTask = this.Run(CMDTask_Prototype.TASK_MODE.READ_FW_WITH_DEVCON, @"devcon hwids ""USB\VID_9999&PID_5678*"" && devcon hwids ""USB\VID_1234&PID_5679*""", 0);

        Assert.False(CmdTask.Result);
        Assert.Equal("0200", CmdTask[1]);
    }

    [Fact]
    public void ReadFWFromTxt_ReadsTheVersionTheCommandWrote()
    {
        CMDTask_Prototype CmdTask = this.RunFromTxt("echo V2.14.0 > fw.txt");

        Assert.True(CmdTask.Result);
        Assert.Equal("V2.14.0", CmdTask[0]);
    }

    [Fact]
    public void ReadFWFromTxt_FileOfAnEarlierRunIsDeleted_SoNoFileGivesResultFalse()
    {
        // "echo nothing" writes no file, so if this stale value were read back, the old file would
        // have been used.
        File.WriteAllText(Path.Combine(this.sDir, "fw.txt"), "V1.0.0");
        CMDTask_Prototype CmdTask = this.RunFromTxt("echo nothing");

        Assert.False(CmdTask.Result);
        Assert.Equal("", CmdTask[0]);
        Assert.False(File.Exists(Path.Combine(this.sDir, "fw.txt")));
    }
}
