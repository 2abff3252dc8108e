using System.Collections.Generic;

namespace odct.Counters
{
    /// <summary>
    /// Lists the statistics archives of one system, read over the XML API or over the spi web path.
    /// </summary>
    public interface ArchiveSourceGenerator
    {
        IEnumerable<ArchiveFileSource> GetSources();
        int Count();
    }
}
