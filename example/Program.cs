// Does the host's part: makes the game's objects, loads the plug-in as the loader does, then plays
// the commands read from standard input. Console is the game's class here, so the terminal is
// System.Console.
using System;
using System.Collections.Generic;
using System.Linq;
using GUIFramework;
using UnityEngine;
using ValFilter;

// Each argument is a recipe the player knows, as TOKEN=SHOWN NAME.
Dictionary<string, string> shownNames = new Dictionary<string, string>();
List<Recipe> recipes = new List<Recipe>();
foreach (string arg in args)
{
  string[] parts = arg.Split('=', 2);
  shownNames[parts[0]] = parts[^1];
  recipes.Add(new Recipe(parts[0]));
}
new Hud();
InventoryGui gui = new InventoryGui(recipes);
new Chat();
new Localization(shownNames);
Main plugin = new Main();
plugin.Awake();

string? line;
while ((line = System.Console.ReadLine()) != null)
{
  System.Console.WriteLine("> " + line);
  string[] command = line.Split(' ', 2);
  string argument = command.Length > 1 ? command[1] : "";
  if (command[0] == "show")
  {
    gui.Show();
  }
  else if (command[0] == "type")
  {
    // Before the first show there is no box to type into.
    SearchBox()?.text = argument;
  }
  else if (command[0] == "key" && Enum.TryParse(argument, true, out KeyCode key))
  {
    // One frame with that key pressed.
    ZInput.m_keyDown = key;
    gui.Update();
    ZInput.m_keyDown = null;
  }
  else if (command[0] == "rebuild")
  {
    gui.UpdateRecipeList();
  }
  else if (command[0] == "hide")
  {
    gui.Hide();
  }
  else if (command[0] == "unload")
  {
    plugin.OnDestroy();
  }
  else
  {
    System.Console.WriteLine("usage: show | type TEXT | key NAME | rebuild | hide | unload");
  }
  IEnumerable<string> shown = gui.m_availableRecipes.Select(pair =>
      (pair.Recipe == gui.m_selectedRecipe ? "*" : "") + Localization.instance.Localize(pair.Recipe.m_item.m_itemData.m_shared.m_name));
  System.Console.WriteLine($"  recipes: {string.Join(", ", shown)}");
  GuiInputField? box = SearchBox();
  System.Console.WriteLine($"  box: {(box == null ? "none" : $"\"{box.text}\", focused {box.isFocused}")}; chat has focus {Chat.instance.HasFocus()}");
}

GuiInputField? SearchBox() =>
    gui.m_tabUpgrade.transform.parent.Find("ValFilterSearch")?.gameObject.GetComponent<GuiInputField>();
