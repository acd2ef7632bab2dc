namespace AuthPractice
{
    /// <summary>
    /// One submitted entry, filled by EnterListening. The result list shows the first five.
    /// </summary>
    public class ResultItem
    {
        public int INDEX { get; set; }
        public string CODE { get; set; }
        public string CODE_USER { get; set; }
        public bool SUCCESS { get; set; }
        public double TIMESPAN { get; set; }
        public string CODE_URL { get; set; }
    }
}
