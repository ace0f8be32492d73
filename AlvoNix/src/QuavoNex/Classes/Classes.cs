/*
 * Holds descriptive data about a package, its firmware and the devices it may target, and tests
 * serial numbers against numeric ranges. PkgInfo, FwInfo and TargetRule only store constructor
 * arguments behind read-only properties. FwInfo also parses a version string and maps a processor
 * name to a WDevice.Processor value. SerialRange turns an 8-character serial into an integer taken
 * from its last five characters. Range checks and equality both compare that integer.
 */
using System;
using SeldeVo;
using System.Collections.Specialized;
using System.Collections;

namespace QuavoNex.Classes
{
    #region PkgInfo class
    /// <summary>
    /// Stores the six strings exactly as passed, with no validation, so null or empty values come
    /// back unchanged from the properties.
    /// </summary>
    public class PkgInfo 
    {
        private string _pkgRev;             // package revision
        private string _pkgDate;            // package creation date
        private string _fwFile;             // firmware image file name
        private string _fwHash;             // firmware image checksum
        private string _xmlFile;            // xml file + other data file name
        private string _xmlHash;            // xml file checksum
        
        public PkgInfo(string pkgRev, string pkgDate, string fwFile, string fwHash, string xmlFile, string xmlHash)
        {
            _pkgRev  = pkgRev;
            _pkgDate = pkgDate;
            _fwFile  = fwFile;
            _fwHash  = fwHash;
            _xmlFile = xmlFile;
            _xmlHash = xmlHash;
        }

        public string PkgRev
        {
            get { return _pkgRev; }
        }

        public string PkgDate
        {
            get { return _pkgDate; }
        }

        public string FwFile
        {
            get { return _fwFile; }
        }

        public string FwHash
        {
            get { return _fwHash; }
        }

        public string XmlFile
        {
            get { return _xmlFile; }
        }

        public string XmlHash
        {
            get { return _xmlHash; }
        }
    }
    #endregion
    
    #region FwInfo class
    public class FwInfo 
    {
        private Version     _version;
        private string      _date;
        private WDevice.Processor _processor;
        private string      _descr;

        /// <summary>
        /// new Version(ver) throws for a null or malformed string and needs at least major.minor:
        /// "1.2" parses, but "1" or "abc" throws, so no FwInfo is built.
        /// </summary>
        public FwInfo(string ver, string date, string processor, string descr)
        {
            _version    = new Version(ver);
            _date       = date;
            // Only the exact, case-sensitive text "MSP430" maps to a known processor; "msp430",
            // any other name or null all fall to default and give Unknown.
            switch (processor)
            {
            case "MSP430":
                _processor  = WDevice.Processor.TI_MSP430FX5XX;
                break;
            default:
                _processor  = WDevice.Processor.Unknown;
                break;
            }
            _descr      = descr;
        }

        public Version Version
        {
            get { return _version; }
        }

        public string Date
        {
            get { return _date; }
        }

        public WDevice.Processor Processor
        {
            get { return _processor; }
        }

        public string Descr
        {
            get { return _descr; }
        }
    }
    #endregion
    
    #region TargetRule class
    /// <summary>
    /// Keeps references to the caller's collections rather than copies, so later changes the caller
    /// makes to them show through these properties. The ArrayList fields do not enforce any element
    /// type.
    /// </summary>
    public class TargetRule 
    {
        private string          _model;

        private StringCollection _scOptions;

        private StringCollection _scSerialAllowed;
        private StringCollection _scSerialDenied;
        private ArrayList        _alSerialRangeAllowed;
        private ArrayList        _alSerialRangeDenied;

        private StringCollection _scHwRev;
        private StringCollection _scWarningMsg;

        public TargetRule(string model, StringCollection scOptions, 
               StringCollection scSerialAllowed, StringCollection scSerialDenied, ArrayList alSerialRangeAllowed, ArrayList alSerialRangeDenied,
               StringCollection scHwRev, StringCollection scWarningMsg)
        {
            _model                = model;
            _scOptions            = scOptions;
            _scSerialAllowed      = scSerialAllowed;
            _scSerialDenied       = scSerialDenied;
            _alSerialRangeAllowed = alSerialRangeAllowed;
            _alSerialRangeDenied  = alSerialRangeDenied;
            _scHwRev              = scHwRev;
            _scWarningMsg         = scWarningMsg;
        }

        public string Model
        {
            get { return _model; }
        }

        public StringCollection Options
        {
            get { return _scOptions; }
        }

        public StringCollection SerialAllowed
        {
            get { return _scSerialAllowed; }
        }

        public StringCollection SerialDenied
        {
            get { return _scSerialDenied; }
        }

        public ArrayList SerialRangeAllowed
        {
            get { return _alSerialRangeAllowed; }
        }

        public ArrayList SerialRangeDenied
        {
            get { return _alSerialRangeDenied; }
        }

        public StringCollection HwRev
        {
            get { return _scHwRev; }
        }

        public StringCollection WarningMsg
        {
            get { return _scWarningMsg; }
        }
    }
    #endregion

    #region SerialRange class
    /// <summary>
    /// Class representing a serial range.
    /// </summary>
    internal class SerialRange
    {
        private string _start;
        private string _end;
        /// <summary>
        /// Numeric forms of the bounds, computed once in the constructor so IsInRange does not
        /// re-parse them on every call.
        /// </summary>
        private int    _nStart;
        private int    _nStop;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="start">starting serial number</param>
        /// <param name="stop">stop serial number</param>
        public SerialRange(string start, string stop)
        {
            _start   = start;
            _end     = stop;
            // Either call throws first if a bound is not a valid serial, before the ordering check
            // runs.
            _nStart  = SerialToNumber(start);
            _nStop   = SerialToNumber(stop);
            // Start must be strictly below stop, so a range covers at least two serials;
            // "AB000100" to "AB000100" throws.
            if (_nStart >= _nStop)
            {
                throw new SystemException(string.Format("Invalid serial range: {0} - {1}.",start, stop));
            }
        }

        /// <summary>
        /// Convert serial number to integer used for ordering and comparison
        /// </summary>
        public static int SerialToNumber(string serial)
        {
            int nReturn;
            // Surrounding whitespace is ignored, so " AB012345 " passes the length check. A null
            // serial fails here when Trim is called on it.
            string strNormalized = serial.Trim();
            if (strNormalized.Length != 8)
            {
                throw new SystemException("Invalid serila length.");
            }
            // strip some chars (could be parametrized ..)
            strNormalized = strNormalized.Substring(strNormalized.Length - 5, 5);
            // Parses as base 10 and throws FormatException for non-digits. Five digits give at
            // most 99999, so this cannot overflow.
            nReturn       = System.Convert.ToInt32(strNormalized, 10);
            return nReturn;
        }

        /// <summary>
        /// Check if a serial number is in range
        /// </summary>
        /// <param name="serial">serial number to test</param>
        /// <returns>True if serial is in range, False otherwise</returns>
        public bool IsInRange(string serial)
        {
            bool    bReturn = false;
            int     n;

            n = SerialToNumber(serial);
            // Both bounds are inclusive and only the numeric part counts: for a range "XX000100"
            // to "XX000200", "YY000150" gives 150 and is in range, and so is "XX000200".
            if (n >= _nStart && n <= _nStop)
            {
                bReturn = true;
            }
            return bReturn;
        }

        /// <summary>
        /// Check if two serial numbers are equivalent
        /// </summary>
        /// <param name="s1">first serial to check</param>
        /// <param name="s2">second serial to check</param>
        /// <returns>True if two serial numbers are equivalent, False otherwise</returns>
        public static bool AreEqual(string s1, string s2)
        {
            int i1;
            int i2;
            bool ok;
            // Both serials go through the same normalization, so "AB012345" and "CD012345" compare
            // equal. An invalid serial throws instead of returning false.
            i1 = SerialToNumber(s1);
            i2 = SerialToNumber(s2);
            if (i1 == i2) 
            {
                ok = true;
            }
            else
            {
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// Returns the start text as given to the constructor, neither trimmed nor reduced to its
        /// number; End does the same for the stop value.
        /// </summary>
        public string Start
        {
            get { return _start; }
        }

        public string End
        {
            get { return _end; }
        }
    }
    #endregion
}
