// Stand-in for the bitmap-font text renderer: a component holding its text (nothing is drawn).
using UnityEngine;

public class BitmapText : MonoBehaviour
{
    public string Text { get; set; }
}
