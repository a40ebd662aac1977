namespace NovusLauncher.Core
{
    /// <summary>
    /// A preset entry that is not installed, with a link to where it can be found.
    /// </summary>
    public class MissingMod
    {
        public string ExplainText { get; set; }
        public string NavigateText { get; set; }
        public string NavigateUri { get; set; }
    }
}
