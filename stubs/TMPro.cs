// Stand-in for TextMeshPro's input field: its text, focus and change event.
using System;
using UnityEngine;

namespace TMPro;

public class TMP_InputField : MonoBehaviour
{
  private string textValue = "";

  public OnChangeEvent onValueChanged = new OnChangeEvent();

  public bool isFocused { get; private set; }

  // Setting a new value fires onValueChanged with it, as typing does.
  public string text
  {
    get => textValue;
    set
    {
      if (value != textValue)
      {
        textValue = value;
        onValueChanged.Invoke(value);
      }
    }
  }

  public void SetTextWithoutNotify(string value) => textValue = value;

  public void ActivateInputField() => isFocused = true;

  public void DeactivateInputField(bool clearSelection = false) => isFocused = false;

  public class OnChangeEvent
  {
    private Action<string> listeners;

    public void AddListener(Action<string> call) => listeners += call;

    public void Invoke(string value) => listeners?.Invoke(value);
  }
}
