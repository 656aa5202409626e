// Stand-in for the game-services plugin's helpers (GooglePlayGames.OurUtils.Misc).
using System;

namespace GooglePlayGames.OurUtils
{
    public static class Misc
    {
        public static T CheckNotNull<T>(T value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }
            return value;
        }
    }
}
