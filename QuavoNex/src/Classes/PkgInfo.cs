/*
 * Immutable record of one package. It holds a revision and date, plus a firmware file name and an
 * XML file name, each paired with its hash string.
 */
namespace QuavoNex.Classes
{
	public class PkgInfo
	{
		private string _pkgRev;
		private string _pkgDate;
		private string _fwFile;
		private string _fwHash;
		private string _xmlFile;
		private string _xmlHash;

		/// <summary>
		/// No argument is checked or normalized, so null or empty values are stored and later
		/// returned by the getters unchanged.
		/// </summary>
		public PkgInfo(string pkgRev, string pkgDate, string fwFile, string fwHash, string xmlFile, string xmlHash) 
		{
            _pkgRev = pkgRev;
            _pkgDate = pkgDate;
			_fwFile = fwFile;
			_fwHash = fwHash;
			_xmlFile = xmlFile;
			_xmlHash = xmlHash;
		}
		//----------------------------------------------------------------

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
}
