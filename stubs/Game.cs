// Stand-in for the game's own classes that the plug-in touches; the game does not run here. The
// methods that the plug-in patches are never inlined, so a patch is seen by every caller.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GUIFramework;
using UnityEngine;
using UnityEngine.UI;

public class InventoryGui
{
  public static InventoryGui instance;

  public Button m_tabUpgrade;
  public RectTransform m_recipeListRoot;
  public Scrollbar m_recipeListScroll;
  public float m_recipeListSpace = 32f;
  private float m_recipeListBaseSize = 100f;
  public List<RecipeDataPair> m_availableRecipes = new List<RecipeDataPair>();
  public List<Recipe> m_knownRecipes;
  public Recipe m_selectedRecipe;
  private readonly GameObject m_crafting = new GameObject("Crafting");

  public InventoryGui(List<Recipe> knownRecipes)
  {
    instance = this;
    m_knownRecipes = knownRecipes;
    m_crafting.SetActive(false);
    m_tabUpgrade = new GameObject("TabUpgrade").AddComponent<Button>();
    RectTransform tab = (RectTransform)m_tabUpgrade.transform;
    tab.parent = m_crafting.transform;
    tab.anchorMin = tab.anchorMax = new Vector2(0f, 1f);
    tab.pivot = new Vector2(0.5f, 0.5f);
    tab.sizeDelta = new Vector2(160f, 40f);
    tab.anchoredPosition = new Vector2(100f, -20f);
    m_recipeListRoot = (RectTransform)new GameObject("RecipeList").transform;
    m_recipeListRoot.parent = m_crafting.transform;
    m_recipeListScroll = new GameObject("RecipeListScroll").AddComponent<Scrollbar>();
  }

  public static bool IsVisible() => instance != null && instance.m_crafting.activeInHierarchy;

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void Show()
  {
    m_crafting.SetActive(true);
    UpdateRecipeList();
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void Hide()
  {
    m_crafting.SetActive(false);
  }

  // The per-frame call; the game's own frame work is not part of the stand-in.
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void Update()
  {
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void UpdateRecipeList()
  {
    foreach (RecipeDataPair pair in m_availableRecipes)
    {
      Object.Destroy(pair.InterfaceElement);
    }
    m_availableRecipes.Clear();
    foreach (Recipe recipe in m_knownRecipes)
    {
      GameObject row = new GameObject(recipe.m_item.m_itemData.m_shared.m_name);
      RectTransform rt = (RectTransform)row.transform;
      rt.parent = m_recipeListRoot;
      rt.anchoredPosition = new Vector2(0f, m_availableRecipes.Count * -m_recipeListSpace);
      m_availableRecipes.Add(new RecipeDataPair { Recipe = recipe, InterfaceElement = row });
    }
    float height = Mathf.Max(m_recipeListBaseSize, m_availableRecipes.Count * m_recipeListSpace);
    m_recipeListRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    SetRecipe(m_availableRecipes.Count == 0 ? -1 : GetSelectedRecipeIndex(), false);
  }

  // The selected recipe's index in the list, or 0 when it is not there. Recipes have no levels
  // here, so the flag changes nothing.
  private int GetSelectedRecipeIndex(bool anyLevel = false)
  {
    int index = m_availableRecipes.FindIndex(pair => pair.Recipe == m_selectedRecipe);
    return index < 0 ? 0 : index;
  }

  // Selects none for -1; an index past the list throws.
  private void SetRecipe(int index, bool center)
  {
    m_selectedRecipe = index < 0 ? null : m_availableRecipes[index].Recipe;
  }

  public class RecipeDataPair
  {
    public Recipe Recipe { get; set; }
    public GameObject InterfaceElement { get; set; }
  }
}

public class Hud
{
  public static Hud instance;

  public BuildMenu m_buildUi = new BuildMenu();

  public Hud()
  {
    instance = this;
  }
}

public class BuildMenu
{
  // The template that the plug-in clones.
  public GuiInputField m_searchField = new GameObject("SearchField").AddComponent<GuiInputField>();
}

public class Chat
{
  public static Chat instance;

  public bool m_focused;

  public Chat()
  {
    instance = this;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public bool HasFocus() => m_focused;
}

public static class Console
{
  public static bool m_visible;

  public static bool IsVisible() => m_visible;
}

public static class TextInput
{
  public static bool m_visible;

  public static bool IsVisible() => m_visible;
}

public static class ZInput
{
  // The key pressed in this frame, set by the host around the frame's calls.
  public static KeyCode? m_keyDown;

  public static bool GetKeyDown(KeyCode key, bool logWarning = true) => m_keyDown == key;
}

public class Localization
{
  public static Localization instance;

  private readonly Dictionary<string, string> m_words;

  public Localization(Dictionary<string, string> words)
  {
    instance = this;
    m_words = words;
  }

  // The shown name of a name token, or the token itself when the table lacks it.
  public string Localize(string text) => m_words.TryGetValue(text, out string word) ? word : text;
}

public class Recipe
{
  public ItemDrop m_item = new ItemDrop();

  public Recipe(string itemName)
  {
    m_item.m_itemData.m_shared.m_name = itemName;
  }
}

public class ItemDrop
{
  public ItemData m_itemData = new ItemData();

  public class ItemData
  {
    public SharedData m_shared = new SharedData();

    public class SharedData
    {
      public string m_name;
    }
  }
}
