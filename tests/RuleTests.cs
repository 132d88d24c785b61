/*
 * Checks single rules of Deck, HandDeck and TableMapper by calling them directly on a fresh solo
 * Table, with little typed input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests
{
    [Fact]
    public void SplitTakesTheTopCardsAndRefusesNoneOrAll()
    {
        using Table table = new Table();
        Deck deck = Table.Decks[0];
        // Splitting none (0) or all 52 cards returns null.
        Assert.Null(deck.Split(0, true));
        Assert.Null(deck.Split(52, true));
        // Split(12) must take the twelve from index 40 to 51, the top ones, leave 40, and place
        // the cut 1.2 to the left of the deck.
        List<Card> top = deck.deck.Skip(40).ToList();
        Deck cut = deck.Split(12, false);
        Assert.Equal(top, cut.deck);
        Assert.Equal(40, deck.deck.Count);
        Assert.Equal(deck.transform.position.x - 1.2f, cut.transform.position.x, 1);
    }

    [Fact]
    public void HandInsertsACardBeforeTheFirstCardRightOfIt()
    {
        using Table table = new Table();
        HandDeck hand = table.scene.hand;
        Deck deck = Table.Decks[0];
        for (int i = 0; i < 3; i++) hand.AddCard(deck.deck.Last());
        table.Play("wait 1");
        Func<int, float> x = i => hand.deck[i].transform.position.x;
        // Three drops are tried: at -3 the card must go first, midway between the first two cards
        // at index 1, and at 3 last.
        foreach (Func<(float, int)> drop in new Func<(float, int)>[] { () => (-3f, 0), () => ((x(0) + x(1)) / 2, 1), () => (3f, hand.deck.Count) })
        {
            (float at, int index) = drop();
            Card card = deck.deck.Last();
            card.transform.position = new Vector3(at, -3.8f, 0);
            hand.AddCard(card);
            Assert.Equal(index, hand.deck.IndexOf(card));
            table.Play("wait 1");
        }
    }

    [Fact]
    public void TableViewLeavesAnObjectHoveringOnItsEdgeOrOutsideWhereItIs()
    {
        using Table table = new Table();
        TableMapper mapper = UnityEngine.Object.FindObjectsOfType<TableMapper>().Single();
        Card card = Table.Decks[0].deck.Last();
        Vector3 before = card.transform.position;
        // The first point is meant to lie on the view's edge and the second outside it; neither
        // may move the card.
        mapper.OnSelectedObjectHoverOverThis(card.gameObject, new Vector3(5.5f, -3.7f, 0));
        mapper.OnSelectedObjectHoverOverThis(card.gameObject, new Vector3(9f, -3.7f, 0));
        Assert.Equal(before, card.transform.position);
    }
}
