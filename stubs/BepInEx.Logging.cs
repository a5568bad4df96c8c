// Stand-in for the BepInEx loader's logging: one line a message on standard output.
namespace BepInEx.Logging;

public class ManualLogSource
{
  private readonly string sourceName;

  public ManualLogSource(string sourceName)
  {
    this.sourceName = sourceName;
  }

  public void LogInfo(object data) => Log("Info", data);

  public void LogWarning(object data) => Log("Warning", data);

  // System.Console, since the game's Console stand-in takes the plain name.
  private void Log(string level, object data) => System.Console.WriteLine($"[{level,-7}: {sourceName}] {data}");
}

public static class Logger
{
  public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource(sourceName);
}
