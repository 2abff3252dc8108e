using System;
using System.Linq;
using odct.Settings;
using Xunit;

namespace odct.Tests
{
    [Collection("odct")]
    public class ClusterTests
    {
        [Fact]
        public void Probe()
        {
            CollectedPayload payload = StandInFixture.Collect(OdctSettings.Instance, StandInFixture.Host("127.0.0.10"), StandInFixture.Host("127.0.0.20"));
            Console.WriteLine(string.Join("\n", payload.Entries.Keys.OrderBy(k => k)));
            Console.WriteLine(payload["manifest.json"]);
            foreach (var k in payload.Entries.Keys.Where(k => k.Contains("counters") && k.StartsWith("5ba")).Take(5)) Console.WriteLine(k + "\n" + payload[k]);
            Console.WriteLine(string.Join("\n", payload.Messages.Split('\n').Where(l => !l.Contains("Debug -"))));
        }
    }
}
