// Stand-in for the game's GUIFramework input field, which adds nothing that the plug-in uses.
using TMPro;

namespace GUIFramework;

public class GuiInputField : TMP_InputField
{
}
