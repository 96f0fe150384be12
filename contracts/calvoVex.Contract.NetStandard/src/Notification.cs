namespace pelsalin
{
    /// <summary>
    /// A system notification; the same Id replaces the shown one.
    /// </summary>
    public class Notification
    {
        public int Id { get; set; }
        public string Titel { get; set; }
        public string Text { get; set; }
        public bool ProgressIndeterminate { get; set; }
        public int Progress { get; set; }
        public int ProgressMax { get; set; }
    }
}
