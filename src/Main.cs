/*
 * Plugin entry point: Awake binds the four config entries that the static patch and search code
 * reads through these public fields, then applies every Harmony patch in the assembly, and
 * OnDestroy removes them again. Binding comes before PatchAll so patched methods never read an
 * unassigned field.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace ValFilter;

[BepInPlugin(pluginGUID, pluginName, pluginVersion)]
public class Main : BaseUnityPlugin
{
  private const string pluginGUID = "com.bratevel.valfilter";
  private const string pluginName = "ValFilter";
  private const string pluginVersion = "0.1.1";

  public static ConfigEntry<bool> ClearOnClose = null!;
  public static ConfigEntry<float> SearchWidth = null!;
  public static ConfigEntry<Vector2> SearchOffset = null!;
  public static ConfigEntry<KeyCode> FocusKey = null!;

#pragma warning disable IDE1006 // Naming Styles
  public static ManualLogSource logger = BepInEx.Logging.Logger.CreateLogSource(pluginName);
#pragma warning restore IDE1006 // Naming Styles

  /// <summary>
  /// Keyed by the plugin GUID, so UnpatchSelf in OnDestroy removes only the patches made under this
  /// ID.
  /// </summary>
  private readonly Harmony HarmonyInstance = new Harmony(pluginGUID);

  public void Awake()
  {
    ClearOnClose = Config.Bind("General", "ClearOnClose", true,
        "Clear the search text whenever the inventory/crafting panel closes.");
    FocusKey = Config.Bind("General", "FocusKey", KeyCode.F,
        "Key that focuses the search box while the inventory is open. Set to None to disable.");
    SearchWidth = Config.Bind("Layout", "Width", 220f,
        "Width of the search box in UI units.");
    // Added to the anchored position at the tab's right edge, so the default shifts the box 40
    // units right.
    SearchOffset = Config.Bind("Layout", "Offset", new Vector2(40f, 0f),
        "Offset of the search box from the right edge of the Upgrade tab. The cloned field's key hint badge hangs off its left edge, so leave room for it.");

    HarmonyInstance.PatchAll(typeof(Main).Assembly);
    logger.LogInfo($"{pluginName} {pluginVersion} loaded");
  }

  public void OnDestroy()
  {
    HarmonyInstance.UnpatchSelf();
  }
}
