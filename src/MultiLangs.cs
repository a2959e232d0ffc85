/*
 * Holds fixed English strings; IDS_SB_TUNING takes a name through string.Format's {0}.
 */
namespace FentetiaDAX2Strings
{
    public static class MultiLangs
    {
        public const string IDS_NEW_POST = "New post";
        public const string IDS_SB_TUNING = "{0}'s tuning";
    }
}
