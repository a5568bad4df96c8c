using System;
using System.Collections.Generic;
using System.Reflection;
using GUIFramework;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace ValFilter;

// Search box that filters the recipe grid. Built by cloning the build menu's search
// field, so the box matches the game's own look.
internal static class RecipeSearch
{
  private static string term = "";

  private static GuiInputField? searchField;

  // Cached reflection handles for the InventoryGui members this mod touches.
  private static readonly FieldInfo availableRecipesField =
      AccessTools.Field(typeof(InventoryGui), "m_availableRecipes");
  private static readonly FieldInfo recipeListBaseSizeField =
      AccessTools.Field(typeof(InventoryGui), "m_recipeListBaseSize");
  private static readonly Type recipeDataPairType =
      AccessTools.Inner(typeof(InventoryGui), "RecipeDataPair");
  private static readonly PropertyInfo pairRecipeProp =
      AccessTools.Property(recipeDataPairType, "Recipe");
  private static readonly PropertyInfo pairElementProp =
      AccessTools.Property(recipeDataPairType, "InterfaceElement");
  private static readonly MethodInfo getSelectedRecipeIndexMethod =
      AccessTools.Method(typeof(InventoryGui), "GetSelectedRecipeIndex");
  private static readonly MethodInfo setRecipeMethod =
      AccessTools.Method(typeof(InventoryGui), "SetRecipe");

  // All recipes from the last UpdateRecipeList pass, that the filter re-shows and
  // hides as the term changes without having to rebuild the whole list every keystroke.
  private static readonly List<Entry> allEntries = new List<Entry>();

  // Item-name to lowercased localized-name cache, so typing a term doesn't redo the
  // localization lookup for every recipe in the list on every keystroke.
  private static readonly Dictionary<string, string> searchNameCache = new Dictionary<string, string>();

  // True while the search box has keyboard focus. Drives the Chat.HasFocus postfix,
  // so the game treats key presses as typing.
  public static bool HasFocus =>
      searchField != null && searchField.isFocused;

  // Creates the box on the first InventoryGui.Show().
  public static void EnsureCreated(InventoryGui gui)
  {
    // Built only once; later shows reuse this clone, so width and offset changes apply only after
    // a restart.
    if (searchField != null)
    {
      return;
    }

    // The build menu's search field is the template for the clone below. It is only
    // read, never written.
    Hud? hud = Hud.instance;
    GuiInputField? template = hud != null && hud.m_buildUi != null
        ? Traverse.Create(hud.m_buildUi).Field<GuiInputField>("m_searchField").Value
        : null;
    if (template == null)
    {
      Main.logger.LogWarning("Could not find the build menu search field to clone; search box not created.");
      return;
    }

    RectTransform tab = (RectTransform)gui.m_tabUpgrade.transform;

    GameObject clone = UnityEngine.Object.Instantiate(template.gameObject, tab.parent, false);
    clone.name = "ValFilterSearch";
    clone.SetActive(true);

    RectTransform rt = (RectTransform)clone.transform;
    // Placed at the Upgrade tab's right edge, using the tab's own anchoring.
    rt.anchorMin = tab.anchorMin;
    // Both anchors take anchorMin so the clone has a fixed size instead of stretching with the
    // parent.
    rt.anchorMax = tab.anchorMin;
    // A pivot x of 0 makes anchoredPosition the box's left edge, which is then placed at the tab's
    // right edge.
    rt.pivot = new Vector2(0f, tab.pivot.y);
    rt.sizeDelta = new Vector2(Main.SearchWidth.Value, tab.rect.height);
    // Right edge from the pivot. Example: x 100, width 160, pivot 0.5 gives 100 + 80 = 180.
    float rightEdge = tab.anchoredPosition.x + tab.rect.width * (1f - tab.pivot.x);
    rt.anchoredPosition = new Vector2(rightEdge, tab.anchoredPosition.y) + Main.SearchOffset.Value;

    searchField = clone.GetComponent<GuiInputField>();

    // Drop the listeners the clone copied from the build menu's field before setting
    // the text below, or the old handler fires.
    searchField.onValueChanged = new TMP_InputField.OnChangeEvent();

    // Keeps a term that survived a close when ClearOnClose is off.
    searchField.text = term;
    searchField.onValueChanged.AddListener(OnSearchChanged);
  }

  public static void HandleFocusKey()
  {
    KeyCode key = Main.FocusKey.Value;
    // The check for an existing focus stops a second press from re-activating the field while
    // typing, which would swallow the key as text.
    if (key == KeyCode.None || searchField == null || HasFocus)
    {
      return;
    }
    if (!searchField.gameObject.activeInHierarchy)
    {
      return;
    }
    // Suppress while the console, a text prompt or the chat has the keyboard.
    if (!InventoryGui.IsVisible() || Console.IsVisible() || TextInput.IsVisible() ||
        (Chat.instance != null && Chat.instance.HasFocus()))
    {
      return;
    }
    if (ZInput.GetKeyDown(key, true))
    {
      searchField.ActivateInputField();
    }
  }

  public static void Clear()
  {
    term = "";
    if (searchField == null)
    {
      return;
    }

    // SetTextWithoutNotify skips OnSearchChanged, so the grid is not filtered again while the
    // panel is closing. The next rebuild shows every recipe because term is empty.
    searchField.SetTextWithoutNotify(""); // no-op when already empty, which is the common case
    searchField.DeactivateInputField(false);
  }

  private static void OnSearchChanged(string value)
  {
    // Trimmed, so a term made only of spaces counts as empty and shows every recipe.
    term = value.Trim();
    InventoryGui inventory = InventoryGui.instance;
    if (inventory != null && InventoryGui.IsVisible())
    {
      ApplyFilter(inventory, true);
    }
  }

  // Prefix of UpdateRecipeList: restore the complete list, so the rebuild starts from
  // every recipe rather than only the filtered ones.
  public static void RestoreFullList(InventoryGui gui)
  {
    // Empty before the first capture. Returning then leaves the game's own list as it is.
    if (allEntries.Count == 0)
    {
      return;
    }

    System.Collections.IList recipes = AvailableRecipes(gui);
    recipes.Clear();
    foreach (Entry entry in allEntries)
    {
      recipes.Add(entry.Pair);
    }

    // Emptied so that an UpdateRecipeList call without a matching postfix pass never restores
    // stale pairs.
    allEntries.Clear();
  }

  // Postfix of UpdateRecipeList: capture the freshly built list, then re-apply the
  // filter when a term is set.
  public static void CaptureAndFilter(InventoryGui gui)
  {
    allEntries.Clear();
    System.Collections.IList recipes = AvailableRecipes(gui);
    foreach (object pair in recipes)
    {
      allEntries.Add(new Entry
      {
        Pair = pair,
        Element = (GameObject)pairElementProp.GetValue(pair),
        Recipe = (Recipe)pairRecipeProp.GetValue(pair)
      });
    }

    // With no term every element keeps its layout from the game, so only a set term needs the
    // repack.
    if (!string.IsNullOrEmpty(term))
    {
      ApplyFilter(gui, false);
    }
  }

  // Rebuilds the grid from allEntries for `term`. The live list has to reflect only
  // what's shown, since it drives key navigation.
  private static void ApplyFilter(InventoryGui gui, bool reselect)
  {
    System.Collections.IList recipes = AvailableRecipes(gui);
    // Cleared first because only matching pairs are added back. This keeps the list and the
    // visible rows in the same order.
    recipes.Clear();

    foreach (Entry entry in allEntries)
    {
      bool matched = Matches(entry.Recipe);
      entry.Element.SetActive(matched);
      if (matched)
      {
        ((RectTransform)entry.Element.transform).anchoredPosition =
            new Vector2(0f, recipes.Count * -gui.m_recipeListSpace);
        recipes.Add(entry.Pair);
      }
    }

    // vanilla's recipe-grid resize rule, but new packing
    float height = Mathf.Max((float)recipeListBaseSizeField.GetValue(gui), recipes.Count * gui.m_recipeListSpace);
    gui.m_recipeListRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

    if (!reselect)
    {
      return;
    }

    // A value of 1 scrolls to the top, where the first match now sits.
    gui.m_recipeListScroll.value = 1f;
    // With no matches the index becomes -1, so SetRecipe is not asked to pick from an empty list.
    int index = recipes.Count == 0 ? -1 : (int)getSelectedRecipeIndexMethod.Invoke(gui, new object[] { true });
    setRecipeMethod.Invoke(gui, new object[] { index, false });
  }

  private static bool Matches(Recipe? recipe)
  {
    if (string.IsNullOrEmpty(term))
    {
      return true;
    }

    ItemDrop.ItemData.SharedData? shared = recipe?.m_item?.m_itemData?.m_shared;
    if (shared == null)
    {
      return false;
    }

    // The GUI shows the localized name, so match against that first.
    if (!searchNameCache.TryGetValue(shared.m_name, out string name))
    {
      name = Localization.instance.Localize(shared.m_name).ToLowerInvariant();
      searchNameCache[shared.m_name] = name;
    }
    // Falls back to the raw name token, which matches regardless of the active language.
    return name.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0 ||
        shared.m_name.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0;
  }

  // Live element list: mutated as the filter narrows it, and what the game navigates
  // by index, so it must always hold exactly the visible entries.
  private static System.Collections.IList AvailableRecipes(InventoryGui gui)
  {
    return (System.Collections.IList)availableRecipesField.GetValue(gui);
  }

  /// <summary>
  /// Pair is kept as object because RecipeDataPair is only reachable through reflection.
  /// </summary>
  private struct Entry
  {
    public object Pair;
    public GameObject Element;
    public Recipe? Recipe;
  }
}
