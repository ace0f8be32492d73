namespace SeldeVo
{
    /// <summary>
    /// Implementers raise Done once sending the firmware file ends, successful or not, as given by
    /// the event arguments' Code.
    /// </summary>
    public interface IUpgradable
    {
        /// <summary>
        /// Restituisce l'evento di fine invio file al device.
        /// </summary>
        event ActivityDoneEventHandler Done;

        /// <summary>
        /// Starts loading the new firmware in the device at specified address
        /// </summary>
        /// <param name="fileName">The full path to the hex file</param>
        /// <param name="fileType">The address where to load the code file</param>
        /// <param name="check">If true start checking the loaded .hex code</param>
        void FwUpgrade(string fileName, WDevice.WrMemFile fileType, bool check);
    }
}
