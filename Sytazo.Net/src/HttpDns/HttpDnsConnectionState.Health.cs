namespace Sytazo.Net.HttpDns;

internal sealed partial class HttpDnsConnectionState
{
    const int MaxProbeMultiplier = 16;

    /// <summary>
    /// Adds a sample to the last <see cref="WindowSize"/> samples. A success clears the failures
    /// and the probe deadline; a failure backs the endpoint off for 30 s times the multiplier, and
    /// each further failure in a row doubles the multiplier (at most 16, so 8 minutes).
    /// </summary>
    static HealthState Update(HealthState state, TcpSample sample, long now)
    {
        TcpSample[] samples = state.Samples.Length < WindowSize
            ? [.. state.Samples, sample]
            : [.. state.Samples.AsSpan(state.Samples.Length - WindowSize + 1), sample];
        if (sample.IsSuccess)
            return new(samples, 0, null, 1);

        var deadline = now + (long)InitialProbeDelay.TotalMilliseconds * state.ProbeMultiplier;
        return new(samples, state.ConsecutiveFailures + 1, deadline, Math.Min(state.ProbeMultiplier * 2, MaxProbeMultiplier));
    }

    /// <summary>True when sorting left every address at its resolver position.</summary>
    static bool IsOriginalOrder(Span<AddressScore> scores)
    {
        for (var i = 0; i < scores.Length; i++)
        {
            if (scores[i].AddressIndex != i)
                return false;
        }
        return true;
    }
}
