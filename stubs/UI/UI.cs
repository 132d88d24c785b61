// Stand-in for Unity's UI (UnityEngine.UI), not Unity itself: a text, a slider that clamps its value,
// and a scroll view whose layout keeps its top where it was when its content grows or shrinks.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Slider : Behaviour
    {
        float sliderValue, max = 1;
        public float minValue;

        // Lowering the maximum clamps the value into the range.
        public float maxValue
        {
            get { return max; }
            set { max = value; this.value = sliderValue; }
        }

        public float value
        {
            get { return sliderValue; }
            set { sliderValue = Mathf.Clamp(value, minValue, max); }
        }
    }

    public class ScrollRect : Behaviour
    {
        public Transform content;
        // 0 is the bottom, 1 the top.
        public float verticalNormalizedPosition = 1;
        int laidOut;

        // The layout pass, after the frame's updates: the content keeps its top, so the view moves off
        // the bottom when lines are added.
        internal void Layout()
        {
            int count = content.childCount;
            if (count == laidOut) return;
            verticalNormalizedPosition = count == 0 ? 1 : 1 - (1 - verticalNormalizedPosition) * laidOut / count;
            laidOut = count;
        }
    }
}
