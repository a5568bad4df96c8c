using HarmonyLib;
using UnityEngine;

namespace ValFilter;

// Showing (first call) clones the game's own search field; see RecipeSearch.EnsureCreated.
[HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.Show))]
internal static class InventoryGui_Show_Patch
{
  /// <summary>
  /// Runs as a prefix so the box exists before the panel first appears.
  /// </summary>
  private static void Prefix(InventoryGui __instance)
  {
    RecipeSearch.EnsureCreated(__instance);
  }
}

// Selection of the box by the focus key has to come from us.
[HarmonyPatch(typeof(InventoryGui), "Update")]
internal static class InventoryGui_Update_Patch
{
  /// <summary>
  /// Polled every frame after the game's own Update, while the inventory GUI is active.
  /// </summary>
  private static void Postfix()
  {
    RecipeSearch.HandleFocusKey();
  }
}

[HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.Hide))]
internal static class InventoryGui_Hide_Patch
{
  private static void Postfix()
  {
    if (Main.ClearOnClose.Value)
    {
      RecipeSearch.Clear();
    }
  }
}

[HarmonyPatch(typeof(InventoryGui), "UpdateRecipeList")]
internal static class InventoryGui_UpdateRecipeList_Patch
{
  /// <summary>
  /// The prefix and postfix form a pair. The prefix puts back the full list and the postfix
  /// captures and filters it again. Changing the order of either step loses hidden recipes.
  /// </summary>
  private static void Prefix(InventoryGui __instance)
  {
    RecipeSearch.RestoreFullList(__instance);
  }

  private static void Postfix(InventoryGui __instance)
  {
    RecipeSearch.CaptureAndFilter(__instance);
  }
}

// While the search box is focused, the game treats input as chat typing.
[HarmonyPatch(typeof(Chat), "HasFocus")]
internal static class Chat_HasFocus_Patch
{
  /// <summary>
  /// Reporting chat focus keeps game hotkeys from firing on letters typed into the box.
  /// </summary>
  private static void Postfix(ref bool __result)
  {
    if (RecipeSearch.HasFocus)
    {
      __result = true;
    }
  }
}
