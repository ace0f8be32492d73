using System.Drawing;
using System.IO;
using AlvoNix.Classes;
using Xunit;

namespace Tests
{
    public class AlvoNixTests
    {
        [Fact]
        public void SettingsSurviveRestart()
        {
            // The program's own settings file; whatever was there is put back afterwards.
            string file = Settings.UserSettingsFile;
            byte[] kept = File.Exists(file) ? File.ReadAllBytes(file) : null;
            try
            {
                Settings s = new Settings();
                s.MainFormSize = new Size(1024, 700);
                s.MainFormLocation = new Point(30, 40);
                s.MainFormMaximized = true;
                s.SplitterMain = 333;
                s.COMIndex = 7;
                s.IP = "127.0.0.1";
                s.Device = 3;
                s.Save();

                Settings r = new Settings();
                Assert.Equal(new Size(1024, 700), r.MainFormSize);
                Assert.Equal(new Point(30, 40), r.MainFormLocation);
                Assert.True(r.MainFormMaximized);
                Assert.Equal(333, r.SplitterMain);
                Assert.Equal(7, r.COMIndex);
                Assert.Equal("127.0.0.1", r.IP);
                Assert.Equal(3, r.Device);
            }
            finally
            {
                if (kept != null) File.WriteAllBytes(file, kept); else File.Delete(file);
            }
        }
    }
}
