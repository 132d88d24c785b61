// Stand-in for TextMesh Pro (namespace TMPro), not the package itself: a text and an input field.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
    }

    public class TMP_InputField : Behaviour
    {
        public string text = "";

        public bool isFocused { get; private set; }

        public void Select()
        {
            isFocused = true;
        }
    }
}
