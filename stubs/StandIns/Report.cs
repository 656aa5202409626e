// Stand-in support: the one channel through which every stand-in (engine, plugins, store) reports
// what it is asked to do, so that the example host can print it and tests can read it.
using System;
using System.Collections.Generic;

namespace StandIns
{
    public static class Report
    {
        public static List<string> lines = new List<string>();
        public static event Action<string> Said;

        public static void Say(string line)
        {
            lines.Add(line);
            if (Said != null)
            {
                Said(line);
            }
        }
    }
}
