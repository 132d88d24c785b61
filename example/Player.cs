using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's hand on the screen: typed lines become pointer input and menu-button clicks, one
/// input a frame, at the coordinates that the picture shows.
/// </summary>
public class Player
{
    readonly Scene scene;
    readonly TextWriter output;
    readonly Queue<Action> inputs = new Queue<Action>();
    bool pressed;
    float waitUntil;

    public Player(Scene scene, TextWriter output)
    {
        this.scene = scene;
        this.output = output;
    }

    public bool Idle => inputs.Count == 0 && Time.time >= waitUntil;

    public void Type(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
        // A line that lacks a word its command needs, or a number where one stands, is not a command.
        int count = words[0] switch { "press" or "move" or "release" or "double" => 2, "drag" => 4, "deck" or "wait" => 1, _ => 0 };
        if (words.Length < count + (words[0] == "deck" || words[0] == "hand" ? 2 : 1) || numbers.Take(count).Any(float.IsNaN)) words[0] = "";
        switch (words[0])
        {
            case "press":
            case "move":
            case "release":
                Pointer(numbers[0], numbers[1], words[0] == "move" ? (bool?)null : words[0] == "press");
                break;
            case "double":
                for (int i = 0; i < 2; i++)
                {
                    Pointer(numbers[0], numbers[1], true);
                    Pointer(numbers[0], numbers[1], false);
                }
                break;
            case "drag":
                Pointer(numbers[0], numbers[1], true);
                Pointer(numbers[2], numbers[3], null);
                Pointer(numbers[2], numbers[3], false);
                break;
            case "deck":
                inputs.Enqueue(() => DeckButton(Decks().ElementAtOrDefault((int)numbers[0] - 1), words.ElementAtOrDefault(2), numbers.ElementAtOrDefault(2)));
                break;
            case "hand":
                inputs.Enqueue(() => DeckButton(scene.hand, words[1], 0));
                break;
            case "wait":
                inputs.Enqueue(() => waitUntil = Time.time + numbers[0]);
                break;
            case "show":
                inputs.Enqueue(() => output.Write(Picture()));
                break;
            default:
                output.WriteLine("unknown command: " + line);
                break;
        }
    }

    // Before each frame: the next input, unless a wait is running.
    public void Frame()
    {
        if (Time.time >= waitUntil && inputs.Count > 0) inputs.Dequeue()();
    }

    void Pointer(float x, float y, bool? press)
    {
        inputs.Enqueue(() =>
        {
            pressed = press ?? pressed;
            Input.SetPointer(scene.mainCamera.WorldToScreenPoint(new Vector3(x, y, 0)), pressed);
        });
    }

    // The decks on the table, numbered from 1 in the order of the picture.
    public static List<Deck> Decks()
    {
        return UnityEngine.Object.FindObjectsOfType<Deck>().Where(d => !(d is HandDeck)).ToList();
    }

    // A button of an open menu; the toggle stands outside the menu.
    void DeckButton(Deck deck, string button, float value)
    {
        bool hand = deck is HandDeck;
        if (deck == null || (button != "toggle" && !deck.uiManager.gameObject.activeInHierarchy))
        {
            output.WriteLine("no open menu there");
            return;
        }
        DeckUiManager menu = deck.uiManager;
        switch (button)
        {
            case "flip": deck.FlipDeck(); break;
            case "shuffle": deck.Shuffle(); break;
            case "show": deck.ShowCards(); break;
            case "hide": deck.HideCards(); break;
            case "toggle": menu.ToggleUI(); break;
            case "pickup" when !hand: deck.PickUp(); break;
            case "cut" when !hand: menu.CutDeck(); break;
            case "half" when !hand: menu.SplitInHalf(); break;
            case "distribute" when !hand: menu.Distribute(); break;
            case "slider" when !hand:
                Slider slider = menu.GetComponentInChildren<Slider>(true);
                slider.value = value;
                menu.sliderValueChanged(slider.value);
                break;
            default: output.WriteLine("no such button: " + button); break;
        }
    }

    public static string Picture()
    {
        List<Deck> decks = Decks();
        return Host.Picture(go =>
        {
            Deck deck = go.GetComponent<Deck>();
            if (deck is HandDeck) return " hand of " + deck.deck.Count;
            if (deck != null) return " #" + (decks.IndexOf(deck) + 1) + (deck is NetworkDeck ? " shared" : "") + " deck of " + deck.deck.Count;
            if (go.GetComponent<DeckUiManager>() != null) return go.transform.parent.GetComponent<HandDeck>() != null ? " menu: flip shuffle show hide" : " menu: flip shuffle show hide pickup slider cut half distribute";
            if (go.GetComponent<TableHandle>() != null) return " handle";
            if (go.GetComponent<TableMapper>() != null) return " table view";
            return "";
        });
    }
}
