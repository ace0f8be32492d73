/*
 * Defines a contract for reading and writing a ChMem, including its ChNameExp entries keyed by
 * int. Completion is signalled through the RdDone and WrDone events.
 */
using System.Collections.Generic;

namespace SeldeVo
{
    public delegate void ActivityDoneEventHandler(object sender, ActivityDoneEventArgs e);

    public interface IChMemManager
    {
        #region Events
        event ActivityDoneEventHandler RdDone;

        event ActivityDoneEventHandler WrDone;
        #endregion

        #region Methods

        /// <summary>
        /// The two flags control verification and whether the ChNameExp data is also written.
        /// </summary>
        void WriteChMem(ChMem chMem, bool verify, bool writeChNameExp);
        void ReadChMem(bool readChnameExp);
        void ReadChNamesExp();
        void WriteChNamesExp(Dictionary<int, ChMem.ChNameExp> chNamesExp);
        #endregion

        #region Props & Vars
        ChMem ChMem { get; }
        #endregion
    }
}
