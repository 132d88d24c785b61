/*
 * Per-deck controls for cutting, halving and dealing. SelectSide puts the drawer panel 80 units to
 * whichever side faces the screen centre, judged by the deck's x, and remembers the choice in
 * rightSafe. Every split and deal passes rightSafe on to Deck. The slider maximum is reset to the
 * card count minus one after each change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DeckUiManager : MonoBehaviour
{
    [SerializeField] Deck deck;
    [SerializeField] Slider splitSlider;
    [SerializeField] TMP_Text sliderText;
    [SerializeField] GameObject splitUI;
    [SerializeField] GameObject drawers;

    bool rightSafe = false;

    private void Start()
    {
        SelectSide();
    }

    private void OnEnable()
    {
        SelectSide();
    }

    void SelectSide()
    {
        if(drawers == null) { return; }

        // Example: a deck at x = -3 gets its drawers 80 units to the right, and rightSafe is true.
        if (deck.transform.position.x < 0)
        {
            rightSafe = true;
            drawers.transform.localPosition = Vector3.right * 80;
        }
        else
        {
            rightSafe = false;
            drawers.transform.localPosition = Vector3.left * 80;
        }
        splitSlider.maxValue = deck.deck.Count - 1;
        drawers.SetActive(true);
    }
    public void ShowCanvas()
    {
        if (gameObject != null) gameObject.SetActive(true);
        if (deck != null)
        {
            deck.ShowSelection();
        }
    }

    public void HideCanvas()
    {
        if(gameObject!=null)gameObject.SetActive(false);
        if (splitUI != null) splitUI.SetActive(false);
        if (deck != null)
        {
            deck.HideSelection();
        }
    }

    public void ToggleUI()
    {
        if (gameObject != null) gameObject.SetActive(!gameObject.activeSelf);
    }

    public void CutDeck()
    {
        deck.Split((int)splitSlider.value,rightSafe);
        splitSlider.maxValue = deck.deck.Count - 1;
    }
    public void SplitInHalf()
    {
        // Example: with 9 cards maxValue is 8, so the split index is 8/2+1 = 5.
        deck.Split((int)splitSlider.maxValue/2+1,rightSafe);
        splitSlider.maxValue = deck.deck.Count - 1;
    }

    public void Distribute()
    {
       deck.Destribute(rightSafe);
    }
    /// <summary>
    /// Shows the slider value as text and previews the cut at that index.
    /// </summary>
    public void sliderValueChanged(float value)
    {
        sliderText.text = value + "";
        if (deck != null)
        {
            deck.cutAnimation((int)value);
        }
    }
}
