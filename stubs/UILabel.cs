// Stand-in for NGUI's UILabel: holds the text that the label would draw.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}
