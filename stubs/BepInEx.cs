// Stand-in for the BepInEx loader's plug-in types; the loader itself does not run here.
using System;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin : Attribute
{
  // The loader reads these; nothing here does.
  public BepInPlugin(string GUID, string Name, string Version)
  {
  }
}

public abstract class BaseUnityPlugin : MonoBehaviour
{
  // Held in memory: no settings file is written here.
  protected ConfigFile Config { get; } = new ConfigFile();
}
