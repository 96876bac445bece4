// Stand-in for 2D Toolkit's tk2dUIItem (a touchable button): only the type the button methods take.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
}
