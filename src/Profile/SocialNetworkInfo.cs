namespace Assets.Script.Profile
{
    /// <summary>
    /// A social network's page: its web link, and the app whose own link replaces it once the app is
    /// known to be installed.
    /// </summary>
    public class SocialNetworkInfo
    {
        private readonly string appUrl;

        public SocialNetworkInfo(string url, string packageId, string packageName, string appUrl)
        {
            Url = url;
            PackageId = packageId;
            PackageName = packageName;
            this.appUrl = appUrl;
        }

        public string Url { get; private set; }
        public string PackageId { get; private set; }
        public string PackageName { get; private set; }

        public void PackageIsInstalled()
        {
            Url = appUrl;
        }
    }
}
