// Stand-in for the PayTR payment gateway: the switch that decides what it answers.
// The stand-in answers unpaid ("failed"). Only a test's own in-process call may make it answer paid;
// no setting, environment variable, route or start option can.
using System.Collections.Concurrent;

namespace GardaNor.PayTr;

public static class PayTrGateway
{
    private static volatile bool _paid;
    private static readonly ConcurrentQueue<PayTrCall> _calls = new();

    /// <summary>True when the stand-in answers "success"; false (the default) when it answers "failed".</summary>
    public static bool Paid => _paid;

    /// <summary>For tests: make the gateway answer paid (true) or unpaid (false, the default).</summary>
    public static void AnswerPaid(bool paid) => _paid = paid;

    /// <summary>Every call received, in order (route and the posted form fields).</summary>
    public static IReadOnlyList<PayTrCall> Calls => _calls.ToArray();

    /// <summary>The last call received, or null.</summary>
    public static PayTrCall? LastCall => _calls.LastOrDefault();

    /// <summary>For tests: answer unpaid again and forget the calls.</summary>
    public static void Reset()
    {
        _paid = false;
        _calls.Clear();
    }

    internal static void Record(PayTrCall call) => _calls.Enqueue(call);
}

/// <summary>One call to the gateway: Kind is "direct" or "iframe"; Form the posted fields; Answer the JSON sent back.</summary>
public sealed record PayTrCall(string Kind, IReadOnlyDictionary<string, string> Form, string? Token, string Answer);
