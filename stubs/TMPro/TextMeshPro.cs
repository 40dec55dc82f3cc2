// Stand-in for the TextMeshPro text components: each holds its text and colour; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    /// <summary>Text on the UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>Text placed in the world.</summary>
    public class TextMeshPro : TMP_Text { }
}
