public static class OnlineSummary
{
    /// <summary>
    /// A leaderboard row as the online summary shows it.
    /// </summary>
    public class Info
    {
        public string RankText;
        public string NameText;
        public string CountryText;
        public string EloText;
        public string XUID;
    }
}
