/*
 * Holds an ordered list of image records and finds the one covering an address; Load and Save do
 * nothing here and are overridden by format-specific subclasses.
 */
using System.Collections.Generic;

namespace Norberio.Common.File
{
    public class UpgradeFile
    {

        public UpgradeFile()
        {
            _records = new List<UpgradeRecord>();
        }

        public virtual void Load(string fileName)
        {
        }

        public virtual void Save(string fileName)
        {
        }

        public UpgradeRecord FindRecord(int ad)
        {
            UpgradeRecord rec;
            for (int i = 0; i < _records.Count; i++)
            {
                rec = _records[i];
                // The range is half-open: a record at 0x100 with 16 bytes covers 0x100 to 0x10F,
                // and the first match in list order wins.
                if (ad >= rec.LoadOffset && ad < (rec.LoadOffset + rec.DataLen))
                    return rec;
            }
            return null;
        }

        public List<UpgradeRecord> Records
        {
            get { return _records; }
        }

        protected List<UpgradeRecord> _records;
    }
}
