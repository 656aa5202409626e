using System;
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    /// <summary>
    /// Version information of the game services plugin.
    /// </summary>
    public class PluginVersion
    {
        /// <summary>
        /// Game service plugin version's key for C++
        /// </summary>
        public const string VersionKeyCPP = "00911";

        /// <summary>
        /// Game service plugin version's key for Unity 5
        /// </summary>
        public const string VersionKeyU5 = "00915";

        /// <summary>
        /// The version number in integer format.
        /// </summary>
        public const int VersionInt = 2336;

        /// <summary>
        /// The version number in string format.
        /// </summary>        
        public const string VersionString = "0.9.20";

        /// <summary>
        /// The version key of this plugin version.
        /// </summary>
        public const string VersionKey = "00920";

        /// <summary>
        /// The minimum GMS core version code.
        /// </summary>
        public const int MinGmsCoreVersionCode = 0;
    }
}
