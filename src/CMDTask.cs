using System.IO;

namespace Global.Classes
{
    /// <summary>
    /// The task that callers create. In READ_FW_FROMTXT mode it reads the firmware version from the
    /// file that the command wrote.
    /// </summary>
    class CMDTask : CMDTask_Prototype
    {
        protected override string ReadFWFromTxt()                                                                           // Read the version from the file which the CMD wrote, "" when there is none.
        {
            string sCurrentFile = this.sExeLocation + "\\" + this.sReadFWFileName;
            if (!File.Exists(sCurrentFile))
            {
                return "";
            }

            return File.ReadAllText(sCurrentFile).Trim();
        }
    }
}
