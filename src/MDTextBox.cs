/*
 * Wraps a TextMeshPro input field. Reads return its text with surrounding whitespace trimmed, and
 * each SetText fires the animator's Switch trigger, whose hash is computed once per instance.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class MDTextBox : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private TMP_InputField inputField;
    int animationSwitchHash = Animator.StringToHash("Switch");

    public string GetText()
    {
        return inputField.text.Trim();
    }

    public void Select()
    {
        inputField.Select();
    }
    public void SetText(string text)
    {
        animator.SetTrigger(animationSwitchHash);
        inputField.text = text;
    }
}
