// Stand-in for the BepInEx loader's settings, held in memory.
namespace BepInEx.Configuration;

public class ConfigFile
{
  public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
      new ConfigEntry<T>(defaultValue);
}

public class ConfigEntry<T>
{
  public ConfigEntry(T value)
  {
    Value = value;
  }

  public T Value { get; set; }
}
