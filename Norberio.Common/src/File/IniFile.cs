using System;
using System.Runtime.InteropServices;  // DllImport, dll Windows
using System.Text;
using System.IO;

namespace Norberio.Common.File
{
    /// <summary>
    /// Wraps a Windows profile (.ini) file at path, through the kernel32 profile calls for random
    /// access and a StreamWriter for writing a whole file in sequence.
    /// </summary>
    public class IniFile
    {
            public string path;
            /// <summary>
            /// Last section header written by IniAppendValue, so consecutive keys of one section
            /// share a single header.
            /// </summary>
            private string currentSection;

            public IniFile(String INIPath)  
            {
                path = INIPath;
                currentSection = "";
            }
        
            [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
            private static extern long WritePrivateProfileString(string section, string key,
            string val, string filePath);
            [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
            private static extern int GetPrivateProfileString(string section,
                    string key,string def,StringBuilder retVal, int size, string filePath);

            // Writes values into a .Ini file
            public void IniWriteValue(string Section,string Key,string Value)   
            {
                // A direct write breaks any run of appended keys, so the next IniAppendValue
                // writes its section header again.
                currentSection = "";
                WritePrivateProfileString (Section, Key, Value, path);
            }
            // Reads values from the .ini file
            public string IniReadValue(string Section,string Key)          
            {
                
                // Values longer than 254 characters come back truncated, as the buffer holds 255
                // including the terminator.
                StringBuilder builder = new StringBuilder(255);

                // A missing section or key yields the empty default.
                GetPrivateProfileString(Section,Key,"",builder,255,path);

                return builder.ToString();
            }


            public void IniOpen(bool append)
            {
                // With append false the file is truncated, so existing content is replaced; the
                // next IniAppendValue writes its section header again.
                currentSection = "";
                iniWriter = new StreamWriter(path, append);
            }
            public void IniClose()
            {
                // Safe to call more than once; a second call does nothing.
                if (iniWriter != null)
                {
                    iniWriter.Close();
                    iniWriter = null;
                }
            }
        /// <summary>
        /// Write to the INI file a pair key (Key=Value)
        /// INI file is opened if needed and must be closed after.
        /// </summary>
        /// <param name="Section">A string representing Section</param>
        /// <param name="Key">A string representing a Key</param>
        /// <param name="Value">A string representing a Value</param>
        public void IniAppendValue(string Section, string Key, string Value)
        {
            // The first append opens the file for overwrite, never for append.
            if (iniWriter == null)
                IniOpen(false);

            try
            {
                // Keys must be appended grouped by section; returning to an earlier section writes
                // a second header of the same name.
                if (currentSection != Section)  // print section name only if it is new!
                {
                    currentSection = Section;
                    iniWriter.WriteLine("[" + Section + "]");
                }
                iniWriter.WriteLine(Key + "=" + Value);
            }
            catch (Exception e)
            {
                // On a write failure the partial file is closed and deleted before the exception
                // propagates.
                IniClose();

                // Delete INI file if it exists
                System.IO.FileInfo iniFileInfo = new System.IO.FileInfo(path);
                iniFileInfo.Delete();
                throw e;   // Rethrow exception!
            }
        }
        private StreamWriter iniWriter = null;
    }
}
