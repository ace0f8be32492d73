namespace AlvoNix.Classes
{
    /// <summary>
    /// Summary description for Global.
    /// </summary>
    public class Global
    {
        /// <summary>
        /// Caption of every message box shown by ConnectionForm.
        /// </summary>
        public const string MSG_BOX_TITLE = "Rack Tx Manager (MTK952) Service";
        /// <summary>
        /// One megahertz, in Hz.
        /// </summary>
        public const double ONE_MHZ = 1000000.0;
        /// <summary>
        /// TCP port of the MTK952 Ethernet interface; the address comes from the connection form.
        /// </summary>
        public const int MTK952_IP_PORT = 10001;
    }
}
