// Stand-in for the one member that the loader's own Harmony build adds to Lib.Harmony.
namespace HarmonyLib;

public static class HarmonyExtensions
{
  // With the id, since UnpatchAll(null) would remove every plug-in's patches.
  public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
}
