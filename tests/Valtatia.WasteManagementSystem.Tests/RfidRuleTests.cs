/*
 * Checks the arrival and departure rules directly, for single tags and for the aging list, with no
 * service running. A tag is audited from its reading history against a cutoff of -70 and a swing
 * of 5. The list adds the grace period and expiry around those audits.
 */
using Microsoft.Extensions.Configuration;
using Valtatia.WasteManagementSystem.RfidProcessing;

namespace Valtatia.WasteManagementSystem.Tests;

public class RfidRuleTests
{
    /// <summary>
    /// Readings are two seconds apart and end four seconds ago, so three values land at 8, 6 and 4
    /// seconds back.
    /// </summary>
    private static RfidTagReadings Tag(params float[] history)
    {
        var tag = new RfidTagReadings { SignalStrengthCutoff = -70, ReadingDeltaTriggerSize = 5 };
        var start = DateTimeOffset.Now.AddSeconds(-2 * history.Length - 2);
        for (var i = 0; i < history.Length; i++)
        {
            tag.History.Add(start.AddSeconds(2 * i), history[i]);
        }
        return tag;
    }

    [Fact]
    public void Audit_ArrivesOnARise_DepartsOnAFallOrOnSilence_AndIgnoresSmallSwings()
    {
        var rising = new RfidTagReadings { SignalStrengthCutoff = -70, ReadingDeltaTriggerSize = 5 };
        rising.AddReading(-40);
        Assert.Equal(AuditResult.Arrived, rising.Audit());
        Assert.Equal(TagState.Present, rising.State);
        // With no new reading, the second audit sees silence and reports a departure.
        Assert.Equal(AuditResult.Departed, rising.Audit());

        // A fall of 20 that ends below the cutoff departs a tag that is marked present by hand.
        var falling = Tag(-60, -80, -100);
        falling.State = TagState.Present;
        Assert.Equal(AuditResult.Departed, falling.Audit());

        // All three readings sit below -70 and move by only 3, which is under the swing of 5.
        Assert.Equal(AuditResult.NoChange, Tag(-80, -78, -77).Audit());
    }

    private static RfidAgingList AgingList(int gracePeriodSecs, int maxAgeSecs) => new(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
    {
        ["AgingListSettings:MaxAgeSeconds"] = maxAgeSecs.ToString(),
        ["AgingListSettings:InitialGracePeriodSeconds"] = gracePeriodSecs.ToString(),
        ["AgingListSettings:Forklift:SignalStrengthThreshold"] = "-70",
        ["AgingListSettings:Forklift:DeltaTriggerThreshold"] = "5",
    }).Build());

    [Fact]
    public void AgingList_ReportsNothingDuringTheGracePeriod()
    {
        var list = AgingList(gracePeriodSecs: 60, maxAgeSecs: 0);
        list.Register("f1", RfidType.Forklift, -40);

        var (arrivals, departures) = list.Audit();
        Assert.Empty(arrivals);
        Assert.Empty(departures);
        // The reading is still held even though nothing was reported.
        Assert.Single(list.GetReadingsDebug());
    }

    [Fact]
    public void AgingList_ReportsArrivalThenDeparture_ThenForgetsTheExpiredTag()
    {
        var list = AgingList(gracePeriodSecs: 0, maxAgeSecs: 0);
        list.Register("f1", RfidType.Forklift, -40);

        // With no grace period, the first audit reports the arrival in Item1 and the second
        // reports the departure in Item2.
        Assert.Equal(["f1"], list.Audit().Item1);
        Assert.Equal(["f1"], list.GetList());
        Assert.Equal(["f1"], list.Audit().Item2);
        Assert.Empty(list.GetList());
        // A third audit drops the departed tag, which has outlived a maximum age of 0.
        list.Audit();
        Assert.Empty(list.GetReadingsDebug());
    }

    [Theory]
    [InlineData("aa-bb-cc-dd-ee-ff", "aa:bb:cc:dd:ee:ff")]
    [InlineData("e2801160600002", "e2801160600002")]
    public void NormaliseMAC_JoinsSixHexPairsWithColons_AndLeavesOtherTagsAlone(string raw, string expected)
    {
        Assert.Equal(expected, RfidReadingQueueService.NormaliseMAC(raw));
    }
}
