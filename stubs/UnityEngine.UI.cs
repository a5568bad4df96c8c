// Stand-in for Unity's UI controls that the game's panel holds.
namespace UnityEngine.UI;

public class Button : MonoBehaviour
{
}

public class Scrollbar : MonoBehaviour
{
  // 1 is the top.
  public float value;
}
