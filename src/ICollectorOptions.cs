namespace odct
{
    /// <summary>
    /// What Collector asks of its options: the settings file (OdctSettings) or the window's
    /// choices (CollectorOptions).
    /// </summary>
    public interface ICollectorOptions
    {
        bool GetAutoCollectHaPartners();
        string getAppCountersRequested();
    }
}
