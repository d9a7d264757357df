using System.Diagnostics;

namespace HRTimer
{
  /// <summary>
  /// Measures the time between Start and Stop with the system's high-resolution clock.
  /// </summary>
  public class HiResTimer
  {
    private Stopwatch watch = new Stopwatch();

    public void Start()
    {
      watch.Reset();
      watch.Start();
    }

    public void Stop()
    {
      watch.Stop();
    }

    public ulong ElapsedMicroseconds
    {
      get { return (ulong)(watch.ElapsedTicks * 1000000 / Stopwatch.Frequency); }
    }
  }
}
