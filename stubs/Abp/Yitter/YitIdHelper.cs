// Stand-in for Yitter.IdGenerator: snowflake-style ids (milliseconds since 2020-01-01, worker id,
// sequence), unique and rising within a process.
namespace Yitter.IdGenerator;

public static class YitIdHelper
{
    private const int WorkerBits = 6;
    private const int SeqBits = 12;
    private const long WorkerId = 1;
    private static readonly DateTime Epoch = new(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private static readonly Lock Gate = new();
    private static long _lastMs;
    private static long _seq;

    public static long NextId()
    {
        lock (Gate)
        {
            var ms = Math.Max((long)(DateTime.UtcNow - Epoch).TotalMilliseconds, _lastMs);
            if (ms > _lastMs)
            {
                _seq = 0;
            }
            else if (++_seq >= 1L << SeqBits)
            {
                // Sequence used up in this millisecond: borrow the next one.
                ms++;
                _seq = 0;
            }

            _lastMs = ms;
            return ms << (WorkerBits + SeqBits) | WorkerId << SeqBits | _seq;
        }
    }
}
