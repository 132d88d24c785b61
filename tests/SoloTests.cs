/*
 * Plays a table with no network session, feeding Table.Play the lines a player would type into the
 * start (drag, double, press, move, release, deck N and hand commands). Each test then checks the
 * decks, the hand, the card faces and the sounds. The deck numbers in commands are 1-based
 * positions in Table.Decks, found with IndexOf + 1. Each test builds its own Table so that the
 * statics begin fresh.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs of a solo table, played as a player types them into the start.
public class SoloTests
{
    [Fact]
    public void SoloTableHasOneShuffledDeckAndNoTableLine()
    {
        using Table table = new Table();
        Deck deck = Assert.Single(Table.Decks);
        // Sorted ids must be exactly 0..51 while the dealt order differs, which shows a full deck
        // that is shuffled. The second check fails only if a shuffle returns the identity order.
        Assert.Equal(Enumerable.Range(0, 52), deck.deck.Select(c => c.cardId).OrderBy(id => id));
        Assert.NotEqual(Enumerable.Range(0, 52), deck.deck.Select(c => c.cardId));
        Assert.Null(NetworkManager.Instance);
        Assert.Empty(Object.FindObjectsOfType<TableHandle>());
    }

    [Fact]
    public void CardDragMakesAPileThenGoesIntoTheHandAndOntoADeck()
    {
        using Table table = new Table();
        Deck deck = Table.Decks[0];
        // first is the top card, the one a press at Table.Top takes.
        Card first = deck.deck.Last();
        table.Play("drag " + Table.At(Table.Top(deck)) + " 4 -1.5", "wait 0.2");
        Deck pile = Table.Decks.Single(d => d != deck);
        Assert.Equal(new[] { first }, pile.deck);
        Assert.Equal(51, deck.deck.Count);

        Card second = deck.deck.Last();
        // y -3.8 is the hand area used by every hand drop in these tests.
        table.Play("drag " + Table.At(Table.Top(deck)) + " 0 -3.8", "wait 0.5");
        Assert.Equal(new[] { second }, table.scene.hand.deck);
        Assert.True(second.isInHand);

        // Dropping the hand card on the pile appends it, so second lands on top of first.
        table.Play("drag " + Table.At(second.transform.position) + " 4 -1.5", "wait 0.2");
        Assert.Empty(table.scene.hand.deck);
        Assert.Equal(new[] { first, second }, pile.deck);
    }

    [Fact]
    public void DoubleClickFlipsACardAndPlaysTheFlipSound()
    {
        using Table table = new Table();
        Card top = Table.Decks[0].deck.Last();
        table.Play("double " + Table.At(Table.Top(Table.Decks[0])));
        Assert.False(top.hidden);
        Assert.Equal(top.name, top.spriteRenderer.sprite.name);
        Assert.True(table.scene.flipSound.isPlaying);
        Assert.Equal(52, Table.Decks[0].deck.Count);
    }

    [Fact]
    public void DeckDragMovesMergesAndDropsInTheHand()
    {
        using Table table = new Table();
        Deck deck = Table.Decks[0];
        // The press is at Edge, 0.8 right of the deck's centre, and the deck keeps that offset. A
        // drop at -3.2 therefore puts the centre at -3.2 - 0.8 = -4, with y -1.
        table.Play("drag " + Table.Edge(deck) + " -3.2 -1", "wait 0.2");
        Assert.Equal(-4f, deck.transform.position.x, 2);
        Assert.Equal(-1f, deck.transform.position.y, 2);

        table.Play("drag " + Table.At(Table.Top(deck)) + " 4 -1.5", "wait 0.2");
        Deck pile = Table.Decks.Single(d => d != deck);
        // The pile's edge is dropped on the deck's centre, which must merge the two back into one
        // deck of 52.
        table.Play("drag " + Table.Edge(pile) + " " + Table.At(deck.transform.position), "wait 0.2");
        Assert.Equal(52, Assert.Single(Table.Decks).deck.Count);

        // Dropping the whole deck in the hand must move all 52 cards there and leave no deck.
        table.Play("drag " + Table.Edge(deck) + " 0 -3.8", "wait 0.5");
        Assert.Empty(Table.Decks);
        Assert.Equal(52, table.scene.hand.deck.Count);
    }

    [Fact]
    public void DeckMenuCutsSplitsShowsAndPicksUp()
    {
        using Table table = new Table();
        Deck deck = Table.Decks[0];
        // Slider 10 is expected to lift the top ten cards, indices 42 to 51, forward below z -5,
        // while the other 42 stay above it.
        table.Play("deck 1 toggle", "deck 1 slider 10", "wait 1");
        Assert.All(deck.deck.Skip(42), c => Assert.True(c.transform.localPosition.z < -5));
        Assert.All(deck.deck.Take(42), c => Assert.True(c.transform.localPosition.z > -5));

        // Cut splits off the ten lifted cards (42 and 10). Half then splits the original deck 1's
        // 42 cards into 21 and 21, and its slider maximum becomes 20, one less than its count.
        table.Play("deck 1 cut", "wait 0.2");
        Assert.Equal(new[] { 42, 10 }, Table.Decks.Select(d => d.deck.Count).OrderByDescending(n => n));
        table.Play("deck 1 half", "wait 0.2");
        Assert.Equal(new[] { 21, 21, 10 }, Table.Decks.Select(d => d.deck.Count).OrderByDescending(n => n));
        Assert.Equal(20, deck.uiManager.GetComponentInChildren<UnityEngine.UI.Slider>(true).maxValue);

        Deck small = Table.Decks.Single(d => d.deck.Count == 10);
        int number = Table.Decks.IndexOf(small) + 1;
        // Show turns all ten face up, and they must stay face up after being picked into the hand.
        table.Play("deck " + number + " toggle", "deck " + number + " show", "wait 2");
        Assert.All(small.deck, c => Assert.False(c.hidden));
        table.Play("deck " + number + " pickup", "wait 0.5");
        Assert.Equal(10, table.scene.hand.deck.Count);
        Assert.All(table.scene.hand.deck, c => Assert.False(c.hidden));
    }

    [Fact]
    public void DeckMenuFlipTurnsThePileOverAndShuffleReorders()
    {
        using Table table = new Table();
        Deck deck = Table.Decks[0];
        int[] before = deck.deck.Select(c => c.cardId).ToArray();
        // The flip is given 6 s. It must reverse the order and leave every card face up.
        table.Play("deck 1 toggle", "deck 1 flip", "wait 6");
        Assert.Equal(before.Reverse(), deck.deck.Select(c => c.cardId));
        Assert.All(deck.deck, c => Assert.False(c.hidden));

        // The shuffle sound must be playing at 0.5 s and stopped after 3 s more, and the order
        // must differ from the flipped one.
        table.Play("deck 1 shuffle", "wait 0.5");
        Assert.True(table.scene.shuffleSound.isPlaying);
        table.Play("wait 3");
        Assert.False(table.scene.shuffleSound.isPlaying);
        Assert.NotEqual(before.Reverse(), deck.deck.Select(c => c.cardId));
    }

    [Fact]
    public void HandFansPreviewsAndIsPickedUpAsADeck()
    {
        using Table table = new Table();
        // Five cards are cut and picked into the hand. Their x positions must rise left to right,
        // and the first card must be tilted between 0 and 90 degrees.
        table.Play("deck 1 toggle", "deck 1 slider 5", "deck 1 cut", "wait 0.2");
        Deck five = Table.Decks.Single(d => d.deck.Count == 5);
        table.Play("deck " + (Table.Decks.IndexOf(five) + 1) + " toggle", "deck " + (Table.Decks.IndexOf(five) + 1) + " pickup", "wait 1");
        HandDeck hand = table.scene.hand;
        float[] xs = hand.deck.Select(c => c.transform.position.x).ToArray();
        Assert.Equal(xs.OrderBy(x => x), xs);
        Assert.True(hand.deck[0].transform.localRotation.eulerAngles.z > 0 && hand.deck[0].transform.localRotation.eulerAngles.z < 90);

        Card held = Table.Decks[0].deck.Last();
        // The deck's top card is pressed and held at (0.05, -4) without release. The preview is
        // expected to place it after the third hand card, and each gap must exceed 0.05.
        table.Play("press " + Table.At(Table.Top(Table.Decks[0])), "move 0.05 -4", "wait 0.1");
        float[] preview = hand.deck.Take(3).Append(held).Concat(hand.deck.Skip(3)).Select(c => c.transform.position.x).ToArray();
        Assert.Equal(preview.OrderBy(x => x), preview);
        Assert.All(preview.Skip(1).Zip(preview, (x, left) => x - left), gap => Assert.True(gap > 0.05f, "gap " + gap));
        // The positions must be unchanged 0.1 s later, so the preview has settled.
        table.Play("wait 0.1");
        Assert.Equal(preview, hand.deck.Take(3).Append(held).Concat(hand.deck.Skip(3)).Select(c => c.transform.position.x));
        // The release at (5, -1) is away from the hand, so the hand keeps its five cards.
        table.Play("release 5 -1");

        table.Play("hand show", "wait 2.5");
        Assert.All(hand.deck, c => Assert.False(c.hidden));
        // A drag from (3, -3) to (3, -1) must lift the whole hand as one five-card deck, placed at
        // (3, -1).
        table.Play("drag 3 -3 3 -1", "wait 0.2");
        Assert.Empty(hand.deck);
        Deck picked = Table.Decks.Single(d => d.deck.Count == 5);
        Assert.Equal(3f, picked.transform.position.x, 1);
        Assert.Equal(-1f, picked.transform.position.y, 1);
    }

    [Fact]
    public void TableViewPlacesADroppedCardOnTheMappedSpot()
    {
        using Table table = new Table();
        Deck deck = Table.Decks[0];
        Card card = deck.deck.Last();
        // Holding a card at (7, -3.7), over the table view, must show it at the mapped spot (0,
        // 3), and releasing there must leave a one-card deck at that spot.
        table.Play("press " + Table.At(Table.Top(deck)), "move 7 -3.7");
        Assert.Equal(0f, card.transform.position.x, 2);
        Assert.Equal(3f, card.transform.position.y, 2);
        table.Play("release 7 -3.7", "wait 0.2");
        Deck placed = Table.Decks.Single(d => d != deck);
        Assert.Equal(new[] { card }, placed.deck);
        Assert.Equal(0f, placed.transform.position.x, 1);
        Assert.Equal(3f, placed.transform.position.y, 1);
    }

    [Fact]
    public void SoundsPlayOnDropAndFlipUnlessMuted()
    {
        // The test runs once unmuted and once muted, each with its own Table, which is disposed at
        // the end of the pass.
        foreach (bool muted in new[] { false, true })
        {
            using Table table = new Table(muteSounds: muted);
            table.Play("drag " + Table.Edge(Table.Decks[0]) + " -3 -1");
            Assert.Equal(!muted, table.scene.placeSound.isPlaying);
            table.Play("double " + Table.At(Table.Top(Table.Decks[0])));
            Assert.Equal(!muted, table.scene.flipSound.isPlaying);
        }
    }

    [Fact]
    public void LobbyTextBoxGivesTrimmedTextAndFiresSwitch()
    {
        using Table table = new Table();
        // The name given to the lobby is padded, and GetText must return it trimmed. The Switch
        // animator bool must be set and the input field must have focus.
        MDTextBox box = Scene.Lobby("  Ann ");
        Assert.Equal("Ann", box.GetText());
        Assert.True(box.GetComponent<Animator>().GetBool(Animator.StringToHash("Switch")));
        Assert.True(box.GetComponent<TMPro.TMP_InputField>().isFocused);
    }
}
