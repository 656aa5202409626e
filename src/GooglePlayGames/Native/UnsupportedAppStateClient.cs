/*
 * Implements AppStateClient so that every state load or update throws NotImplementedException
 * carrying the message given at construction.
 */
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.Native
{
    internal class UnsupportedAppStateClient : AppStateClient
    {
        private readonly string mMessage;


        internal UnsupportedAppStateClient(string message)
        {
            // The message passes through Misc.CheckNotNull before being stored, and both methods
            // reuse it as the exception text.
            mMessage = Misc.CheckNotNull(message);
        }

        public void LoadState(int slot, OnStateLoadedListener listener)
        {
            throw new NotImplementedException(mMessage);
        }
        public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener)
        {
            throw new NotImplementedException(mMessage);
        }
    }
}
