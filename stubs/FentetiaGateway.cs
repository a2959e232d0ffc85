// Stand-in for the maker's usage service, which can't be had here: it only records the name of
// each feature used, as a trace line.
using System.Diagnostics;

namespace ValvoLio.APIManager
{
    public static class FentetiaGateway
    {
        public static void TrackFeatureChange(string feature)
        {
            Trace.WriteLine("Feature used: " + feature);
        }
    }
}
