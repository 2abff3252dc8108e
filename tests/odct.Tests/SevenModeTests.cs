using System;
using System.Linq;
using odct.Settings;
using Xunit;

namespace odct.Tests
{
    [Collection("odct")]
    public class SevenModeTests
    {
        [Fact]
        public void CollectsTheHaPairFromItsFirstSystem()
        {
            CollectedPayload payload = StandInFixture.Collect(OdctSettings.Instance, StandInFixture.Host("127.0.0.2"));
            Console.WriteLine(string.Join("\n", payload.Entries.Keys.OrderBy(k => k)));
            Console.WriteLine(payload["manifest.json"]); Console.WriteLine(payload["700000112201/counters/2026-12-14/system/hour_08.csv"]); Console.WriteLine(payload["700000112201/counters/2026-12-14/volume/hour_08.csv"]);Console.WriteLine(payload["700000112201/counters/2026-12-14/fcp/hour_08.csv"]);Console.WriteLine(payload.Messages);
        }
    }
}
