// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary), which is not to be had
// here. CreateShortcut returns a shortcut whose Save writes its target path to the shortcut file,
// which is all PreSettingScheduleWindow uses of it for "start on login".
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly string pathLink;

            public WshShortcut(string pathLink)
            {
                this.pathLink = pathLink;
            }

            public string TargetPath { get; set; }

            public void Save()
            {
                File.WriteAllText(pathLink, TargetPath);
            }
        }
    }
}
