using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GUIFramework;
using HarmonyLib;
using UnityEngine;
using ValFilter;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Tests;

// The plug-in keeps its state in statics, so the tests share one game and one plug-in and run in
// the order they are written, each leaving the panel closed.
[TestCaseOrderer("Tests.InWrittenOrder", "Tests")]
public class PluginTests
{
  private static readonly Recipe bronzeAxe = new Recipe("$item_axe_bronze");
  private static readonly Recipe club = new Recipe("$item_cudgel");
  private static readonly Recipe flintAxe = new Recipe("$item_axe_flint");
  private static readonly Recipe torch = new Recipe("$item_torch");
  private static readonly Main plugin = new Main();
  private static readonly InventoryGui gui;

  /// <summary>
  /// Runs once before the first test. Each game constructor stores itself in its class's static
  /// instance, so these are the objects that the plug-in and the helpers below find.
  /// </summary>
  static PluginTests()
  {
    new Hud();
    new Chat();
    new Localization(new Dictionary<string, string>
    {
      ["$item_axe_bronze"] = "Bronze axe",
      ["$item_cudgel"] = "Club",
      ["$item_axe_flint"] = "Flint Axe",
      ["$item_torch"] = "Torch"
    });
    gui = new InventoryGui(new List<Recipe> { bronzeAxe, club, flintAxe, torch });
  }

  [Fact]
  public void AwakeBindsSettingsAndPatchesShow()
  {
    // Awake's output is captured to check the loaded line, and the four settings are then read
    // back at their defaults.
    string log = Capture(plugin.Awake);
    Assert.Contains("ValFilter 0.1.1 loaded", log);
    Assert.True(Main.ClearOnClose.Value);
    Assert.Equal(KeyCode.F, Main.FocusKey.Value);
    Assert.Equal(220f, Main.SearchWidth.Value);
    Assert.Equal(new Vector2(40f, 0f), Main.SearchOffset.Value);

    // Without the build menu's field there is nothing to clone: a warning, and no box yet.
    BuildMenu buildMenu = Hud.instance.m_buildUi;
    // A null build menu leaves no template field to clone. It is put back right after the first
    // Show so that later openings can clone it.
    Hud.instance.m_buildUi = null!;
    string warning = Capture(gui.Show);
    GuiInputField? noBox = Box();
    gui.Hide();
    Hud.instance.m_buildUi = buildMenu;
    Assert.Contains("Could not find the build menu search field", warning);
    Assert.Null(noBox);
    // With the field back, the next Show makes the box, so a missing template at one opening does
    // not stop a later one.
    gui.Show();
    Assert.NotNull(Box());
    gui.Hide();
  }

  [Fact]
  public void BoxSitsRightOfUpgradeTabAndIsReused()
  {
    // This is the box that the previous test made. Assert.Same after a new Show shows that it is
    // reused, and three children under the panel (tab, list root, box) show that no second box was
    // added.
    GuiInputField box = Box()!;
    gui.Show();
    Assert.Same(box, Box());
    Assert.Equal(3, gui.m_tabUpgrade.transform.parent.childCount);
    RectTransform rt = (RectTransform)box.transform;
    // The tab's right edge is 100 + 160 * 0.5; the offset adds 40.
    Assert.Equal(new Vector2(220f, -20f), rt.anchoredPosition);
    // The width is the SearchWidth default of 220 and the height is the tab's 40. Pivot x 0 puts
    // the box's left edge at x 220.
    Assert.Equal(new Vector2(220f, 40f), rt.sizeDelta);
    Assert.Equal(new Vector2(0f, 1f), rt.anchorMax);
    Assert.Equal(new Vector2(0f, 0.5f), rt.pivot);
    Assert.True(box.gameObject.activeInHierarchy);
    gui.Hide();
  }

  [Fact]
  public void TypingNarrowsAndRepacksTheList()
  {
    gui.Show();
    // Selection and scroll are set first, so the test can see that a selected recipe which still
    // matches stays selected, and that the scrollbar is moved back to 1, the top.
    gui.m_selectedRecipe = flintAxe;
    gui.m_recipeListScroll.value = 0f;
    Box()!.text = "axe";
    Assert.Equal(new[] { "Bronze axe", "Flint Axe" }, Shown());
    Assert.Same(flintAxe, gui.m_selectedRecipe);
    // Rows are repacked from 0 in steps of m_recipeListSpace (32), so the two rows that match sit
    // at 0 and -32. Two rows take 2 × 32 = 64, under the base size of 100, so the height stays
    // 100.
    Assert.Equal(new[] { 0f, -32f }, gui.m_availableRecipes.Select(p => ((RectTransform)p.InterfaceElement.transform).anchoredPosition.y));
    Assert.Equal(100f, gui.m_recipeListRoot.rect.height);
    Assert.Equal(1f, gui.m_recipeListScroll.value);
    Box()!.text = "";
    gui.Hide();
  }

  [Fact]
  public void MatchRules()
  {
    gui.Show();
    GuiInputField box = Box()!;
    // Shown name, ignoring case and surrounding spaces; the selection moves to the first match.
    box.text = "  CLUB ";
    Assert.Equal(new[] { "Club" }, Shown());
    Assert.Same(club, gui.m_selectedRecipe);
    // The raw name token matches too.
    box.text = "cudgel";
    Assert.Equal(new[] { "Club" }, Shown());
    // With no match, the list is empty and the selection is null.
    box.text = "zzz";
    Assert.Empty(Shown());
    Assert.Null(gui.m_selectedRecipe);
    // Empty text shows every recipe, and the list grows past its base size.
    box.text = " ";
    Assert.Equal(4, Shown().Length);
    // Four rows take 4 × 32 = 128, which is over the base of 100, and the fourth row sits at 3 ×
    // -32 = -96.
    Assert.Equal(128f, gui.m_recipeListRoot.rect.height);
    Assert.Equal(-96f, ((RectTransform)gui.m_availableRecipes[3].InterfaceElement.transform).anchoredPosition.y);
    gui.Hide();
  }

  [Fact]
  public void RebuildKeepsFilterAndLosesNoRecipe()
  {
    gui.Show();
    Box()!.text = "axe";
    // The game's own rebuild runs while the filter is set, and the two rows that match are what
    // remains shown.
    gui.UpdateRecipeList();
    Assert.Equal(new[] { "Bronze axe", "Flint Axe" }, Shown());
    // The hidden rows were handed back to the game, which dropped them with the rest.
    Assert.Equal(4, gui.m_recipeListRoot.childCount);
    // Clearing the text brings back all four rows, so the rebuild lost no recipe.
    Box()!.text = "";
    Assert.Equal(4, Shown().Length);
    gui.Hide();
  }

  [Fact]
  public void FocusKeyFocusesBox()
  {
    gui.Show();
    // G is not the focus key, so the box stays unfocused.
    Press(KeyCode.G);
    Assert.False(Box()!.isFocused);
    Press(KeyCode.F);
    Assert.True(Box()!.isFocused);
    gui.Hide();
  }

  [Fact]
  public void FocusKeyRefusals()
  {
    // The panel is closed.
    Press(KeyCode.F);
    Assert.False(Box()!.isFocused);
    gui.Show();
    // With the setting at None, pressing None does not focus the box.
    Main.FocusKey.Value = KeyCode.None;
    Press(KeyCode.None);
    Main.FocusKey.Value = KeyCode.F;
    Assert.False(Box()!.isFocused);
    // The console, text input and chat each block the focus key in turn. Each flag is reset before
    // its assert so that the next case stands alone.
    Console.m_visible = true;
    Press(KeyCode.F);
    Console.m_visible = false;
    Assert.False(Box()!.isFocused);
    TextInput.m_visible = true;
    Press(KeyCode.F);
    TextInput.m_visible = false;
    Assert.False(Box()!.isFocused);
    Chat.instance.m_focused = true;
    Press(KeyCode.F);
    Chat.instance.m_focused = false;
    Assert.False(Box()!.isFocused);
    gui.Hide();
  }

  [Fact]
  public void FocusedBoxTellsGameChatHasFocus()
  {
    gui.Show();
    Assert.False(Chat.instance.HasFocus());
    Press(KeyCode.F);
    Assert.True(Chat.instance.HasFocus());
    gui.Hide();
    Assert.False(Chat.instance.HasFocus());
  }

  [Fact]
  public void HideClearsAndUnfocusesBox()
  {
    gui.Show();
    Box()!.text = "axe";
    Press(KeyCode.F);
    gui.Hide();
    // With ClearOnClose on, Hide empties and unfocuses the box, and the next Show lists all four
    // recipes.
    Assert.Equal("", Box()!.text);
    Assert.False(Box()!.isFocused);
    gui.Show();
    Assert.Equal(4, Shown().Length);
    gui.Hide();
  }

  [Fact]
  public void ClearOnCloseOffKeepsTermForNextOpening()
  {
    // The setting is put back before the asserts, so a failing assert cannot leave it off for the
    // tests that follow.
    Main.ClearOnClose.Value = false;
    gui.Show();
    Box()!.text = "torch";
    gui.Hide();
    gui.Show();
    Main.ClearOnClose.Value = true;
    Assert.Equal("torch", Box()!.text);
    Assert.Equal(new[] { "Torch" }, Shown());
    gui.Hide();
  }

  [Fact]
  public void UnloadRemovesOnlyThisPluginsPatches()
  {
    // A second Harmony id patches Hide as well, so the test can check that OnDestroy removes this
    // plug-in's patches only.
    Harmony other = new Harmony("tests.other");
    other.Patch(AccessTools.Method(typeof(InventoryGui), nameof(InventoryGui.Hide)),
        postfix: new HarmonyMethod(typeof(PluginTests), nameof(OtherPostfix)));
    plugin.OnDestroy();
    Assert.False(Harmony.HasAnyPatches("com.bratevel.valfilter"));
    Assert.True(Harmony.HasAnyPatches("tests.other"));
    // With the patches gone, the focus key no longer reaches the box.
    gui.Show();
    Press(KeyCode.F);
    Assert.False(Box()!.isFocused);
    // Removes the other id's patch so that nothing from this test stays behind.
    other.UnpatchAll(other.Id);
    gui.Hide();
  }

  private static void OtherPostfix()
  {
  }

  /// <summary>
  /// Null until the plug-in has made the box. It is looked up by name under the upgrade tab's
  /// parent on every call.
  /// </summary>
  private static GuiInputField? Box() =>
      gui.m_tabUpgrade.transform.parent.Find("ValFilterSearch")?.gameObject.GetComponent<GuiInputField>();

  /// <summary>
  /// Shown names in list order. A token that is missing from the table comes back as itself.
  /// </summary>
  private static string[] Shown() =>
      gui.m_availableRecipes.Select(p => Localization.instance.Localize(p.Recipe.m_item.m_itemData.m_shared.m_name)).ToArray();

  // One frame of the game with the key pressed.
  private static void Press(KeyCode key)
  {
    ZInput.m_keyDown = key;
    gui.Update();
    // Cleared afterwards, so GetKeyDown is false in any later frame.
    ZInput.m_keyDown = null;
  }

  private static string Capture(Action action)
  {
    // Swaps standard output for a StringWriter. The finally puts the console back even when the
    // action throws.
    TextWriter console = System.Console.Out;
    StringWriter log = new StringWriter();
    System.Console.SetOut(log);
    try
    {
      action();
    }
    finally
    {
      System.Console.SetOut(console);
    }
    return log.ToString();
  }
}

// Metadata tokens follow the order in which the methods are written.
public class InWrittenOrder : ITestCaseOrderer
{
  /// <summary>
  /// Sorts by each method's metadata token, reached by turning the xUnit method descriptor into a
  /// runtime MethodInfo.
  /// </summary>
  public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase =>
      testCases.OrderBy(testCase => testCase.TestMethod.Method.ToRuntimeMethod().MetadataToken);
}
