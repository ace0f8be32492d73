/*
 * Keeps the main window's size, maximized flag, location and splitter position, plus the serial
 * port index, IP address and device number, and stores them in a settings.xml file under the
 * user's local application data folder. The constructor fills in defaults, then loads any saved
 * values over them through the AppSettings manager, each read using the current value as its
 * fallback. Save clears the manager and writes all seven values back into two sections, MAIN_FORM
 * and COM. Callers change values through the properties between construction and Save, and nothing
 * reaches disk until Save is called.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;

namespace AlvoNix.Classes
{
    /// <summary>
    /// Summary description for Settings.
    /// </summary>
    public class Settings
    {
        private Norberio.Common.Settings.AppSettings apMgr;
        private readonly string strFName;
        private readonly string strDir;

        #region Sections and Keys Names
        private class SectNames
        {
            public const string MAIN_FORM = "MAIN_FORM";
            public const string COM = "COM";
        }
        private class KeyNames
        {
            public const string Size = "Size";
            public const string Maximized = "Maximized";
            public const string Width = "Width";
            public const string Height = "Height";
            public const string Location = "Location";
            public const string Index = "Index";
            public const string SpliterMain = "SpliterMain";
            public const string IP = "IP";
            public const string DEVICE = "DEVICE";
        }
        #endregion

        private Size szMainForm;
        private bool bMainFormMaximized;
        private Point ptMainFormLocation;
        private int _splitterMain;
        private short _comIndex;
        private string _ip;
        private int _device;
        /// <summary>
        /// Stays true unless the constructor got through directory creation, manager construction
        /// and loading without an exception; Save then calls the overload that takes the file name.
        /// </summary>
        private bool _bXmlFileNotCreated = true;

        public Settings()
        {
            strDir = UserSettingsLocation;
            strFName = UserSettingsFile;

            // Defaults come first, so any value the load does not reach keeps its default, whether
            // the file lacks it or an earlier step threw.
            DefInit();
            try
            {
                if (!Directory.Exists(strDir))
                {
                    Directory.CreateDirectory(strDir);
                }

                apMgr = new Norberio.Common.Settings.AppSettings(strFName);

                LoadSettings();
                _bXmlFileNotCreated = false;
            }
            catch (Exception e)
            {
                // A failure here leaves defaults or partly loaded values in place and the flag
                // true; apMgr may still be null, which SaveOnSettings handles by creating a
                // manager.
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
        }

        private void DefInit()
        {
            szMainForm = new Size(800, 640);
            bMainFormMaximized = false;
            ptMainFormLocation = new Point(0, 0);
            // With the default height of 640, integer arithmetic gives 4 * 640 / 5 = 512.
            _splitterMain = 4 * szMainForm.Height / 5;
            _comIndex = 1;
            _ip = "";
            _device = -1;
        }

        public void Save()
        {
            if (!Directory.Exists(strDir))
            {
                Directory.CreateDirectory(strDir);
            }

            SaveOnSettings();

            // After a failed load the manager may be the one SaveOnSettings created without a file
            // name, so the path is passed here.
            if (_bXmlFileNotCreated)
            {
                apMgr.Save(strFName);
            }
            else
            {
                apMgr.Save();
            }
        }

        /// <summary>
        /// Returns the settings xml file full path \\UserData\LocalApplicationData\Norberio\AlvoNix\settings.xml
        /// </summary>
        public static string UserSettingsFile
        {
            get
            {
                return Path.Combine(UserSettingsLocation, "settings.xml");
            }
        }

        /// <summary>
        /// Returns the folder that contains the settings xml file and other output files.
        /// \\UserData\LocalApplicationData\Norberio\AlvoNix
        /// </summary>
        /// (\UserData\ApplicationData = C:\Documents and Settings\user\Application Data)
        /// (\UserData\LocalApplicationData = C:\Documents and Settings\user\Local Settings\Application Data)
        public static string UserSettingsLocation
        {
            get
            {
                // SettingsFolderName already returns a rooted path under LocalApplicationData, so
                // Path.Combine returns that second path unchanged.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), SettingsFolderName);
            }
        }

        /// <summary>
        /// Returns the full path to the folder where the work files are beeing extracted.
        /// \\UserData\LocalApplicationData\Norberio\AlvoNix\work
        /// </summary>
        /// (\UserData\ApplicationData = C:\Documents and Settings\user\Application Data)
        /// (\UserData\LocalApplicationData = C:\Documents and Settings\user\Local Settings\Application Data)
        public static string WorkDir
        {
            get
            {
                return Path.Combine(UserSettingsLocation, "work");
            }
        }

        /// <summary>
        /// Used in settings.xml file and zip file extraction \\UserData\LocalApplicationData\Norberio\AlvoNix
        /// </summary>
        private static string SettingsFolderName
        {
            get
            {
                // Requires an AssemblyCompanyAttribute on the executing assembly; the folder
                // becomes LocalApplicationData, then the company, then the assembly name.
                string strCompany = "\\" + ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute), false)).Company;
                string strProduct = "\\" + Assembly.GetExecutingAssembly().GetName().Name;
                string strBaseDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return strBaseDir + strCompany + strProduct;
            }
        }

        private void LoadSettings()
        {
            if (apMgr != null)
            {
                apMgr.Load();
                LoadFromSettings();
            }
        }

        private void LoadFromSettings()
        {
            // Each GetVal gets the current value as its fallback, and the result is cast to the
            // field's type. A stored value of another type makes the cast throw; the constructor
            // catches that, and the keys read after it keep their defaults.
            szMainForm = (Size)apMgr.GetVal(SectNames.MAIN_FORM, KeyNames.Size, szMainForm);
            bMainFormMaximized = (bool)apMgr.GetVal(SectNames.MAIN_FORM, KeyNames.Maximized, bMainFormMaximized);
            ptMainFormLocation = (Point)apMgr.GetVal(SectNames.MAIN_FORM, KeyNames.Location, ptMainFormLocation);
            _splitterMain = (int)apMgr.GetVal(SectNames.MAIN_FORM, KeyNames.SpliterMain, _splitterMain);
            _comIndex = (short)apMgr.GetVal(SectNames.COM, KeyNames.Index, _comIndex);
            _ip = (string)apMgr.GetVal(SectNames.COM, KeyNames.IP, _ip);
            _device = (int)apMgr.GetVal(SectNames.COM, KeyNames.DEVICE, _device);
        }

        private void SaveOnSettings()
        {
            if (apMgr == null)
            {
                apMgr = new Norberio.Common.Settings.AppSettings();
            }

            // Clearing first means the next Save writes only these seven keys.
            apMgr.RemoveAll();

            apMgr.SetVal(SectNames.MAIN_FORM, KeyNames.Size, szMainForm);
            apMgr.SetVal(SectNames.MAIN_FORM, KeyNames.Maximized, bMainFormMaximized);
            apMgr.SetVal(SectNames.MAIN_FORM, KeyNames.Location, ptMainFormLocation);
            apMgr.SetVal(SectNames.MAIN_FORM, KeyNames.SpliterMain, _splitterMain);
            apMgr.SetVal(SectNames.COM, KeyNames.Index, _comIndex);
            apMgr.SetVal(SectNames.COM, KeyNames.IP, _ip);
            apMgr.SetVal(SectNames.COM, KeyNames.DEVICE, _device);
        }

        /// <summary>
        /// Plain accessors; a change is kept only if Save is called later.
        /// </summary>
        public Size MainFormSize { get { return szMainForm; } set { szMainForm = value; } }
        public bool MainFormMaximized { get { return bMainFormMaximized; } set { bMainFormMaximized = value; } }
        public Point MainFormLocation { get { return ptMainFormLocation; } set { ptMainFormLocation = value; } }
        public int SplitterMain { get { return _splitterMain; } set { _splitterMain = value; } }
        public Int16 COMIndex { get { return _comIndex; } set { _comIndex = value; } }
        public string IP { get { return _ip; } set { _ip = value; } }
        public Int32 Device { get { return _device; } set { _device = value; } }
    }
}
