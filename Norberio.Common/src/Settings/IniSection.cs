using System;

namespace Norberio.Common.Settings
{
    /// <summary>
    /// Lets a property grid expand a section to show its Name and Settings.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class IniSection
    {
        #region Private Variables & Methods

        private IniSettings theSettings;	// Collection of settings

        private string sectionName;		// Section name

        internal object parent;	// Parent object

        internal AppSettings TopObject;	// Owner of this Section

        #endregion

        #region	Class	Constructor

        /// <summary> 
        /// Constructor - build a section object with Name specified
        /// </summary>
        ///
        /// <param name="secName"> Section Name</param>
        ///
        /// <param name="topObject">	AppSettings	this object belongs to  </param>
        ///

        [System.ComponentModel.Category("Section")]
        public IniSection(string secName, AppSettings topObject)
        {
            Name = secName;

            // TopObject must be set before the collection is built, since the collection receives
            // it.
            TopObject = topObject;

            theSettings = new IniSettings(TopObject);
        }

        #endregion

        #region	Public	Properties

        /// <summary>	Collection of IniSettings	</summary>
        ///
        [System.ComponentModel.Description("Collection of settings")]
        public IniSettings Settings
        {
            get
            {
                return theSettings;
            }
            set
            {
                // A collection assigned here is not given this section's TopObject.
                theSettings = value;
            }
        }

        /// <summary> Get object based on its index in the collection</summary>
        /// <param name="itemNumber"> int Object's index</param>
        public IniSetting this[int itemNumber]
        {
            get
            {
                // Lookups go straight to the collection, so a bad index or key behaves as that
                // collection does.
                return Settings[itemNumber];
            }
            set
            {
                Settings[itemNumber] = value;
            }
        }

        /// <summary> Get object based on its key in the collection</summary>
        ///
        /// <param name="itemName"> string Object's key</param>
        ///
        public IniSetting this[string itemName]
        {
            get
            {
                return Settings[itemName];
            }
            set
            {
                Settings[itemName] = value;
            }
        }

        /// <summary> Name of Section</summary>
        ///
        [System.ComponentModel.Description("Section name")]
        public string Name
        {
            get
            {
                return sectionName;
            }
            set
            {
                sectionName = value;
            }
        }

        /// <summary>	Parent object of IniSection	</summary>
        ///
        public object Parent
        {
            // Read-only to outside code; it can be set only through the internal field, and
            // nothing shown sets it.
            get
            {
                return parent;
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Convert object into a meaningful string format
        /// </summary>
        /// <returns> string </returns>
        ///

        public override string ToString()
        {
            // Shown as the collapsed summary in a property grid, e.g. "3 Settings".
            return Settings.Count + " Settings";
        }

        #endregion
    }
}
