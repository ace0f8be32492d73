using System;

namespace SeldeVo
{
    public enum ActivityResultCode
    {
        Success,
        WrVerifyFailed
    }

    public class ActivityDoneEventArgs : EventArgs
    {
        #region Props & Vars

        /// <summary>
        /// Derived from Code, so it is true only for Success; any other code, including
        /// WrVerifyFailed, reads as false.
        /// </summary>
        public bool Succes
        {
            get { return Code == ActivityResultCode.Success; }
        }

        public string Message { get; set; }

        public ActivityResultCode Code { get; set; }

        #endregion
    }
}
