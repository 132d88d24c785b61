/*
 * A table deck whose changes are reported to other clients through NetworkManager.Instance:
 * pick-up goes out as a request, an emptied deck asks for its own removal, and the flip, show,
 * hide and shuffle animations end by sending RequestUpdateDeck with the deck's position. Split
 * moves the top cards into a new set and announces it unless a deal is running. AddingSharedDeck
 * rebuilds a deck from a received SharedDeck. Each animation disables interaction while it runs.
 */
using System.Collections;
using UnityEngine;

public class NetworkDeck : Deck
{
    public override void AddCard(Card card)
    {
        base.AddCard(card);
    }

    public override void RemoveCard(Card card)
    {
        // A null card skips the removal but still runs the count check, so an empty deck is
        // removed from the table either way.
        if (card != null)
        {
            deck.Remove(card);
        }
        if (deck.Count > 0)
        {
            ReOrder();
        }
        else
        {
            // RemoveSet finds this deck by its id, takes it out of NetworkManager.decks and
            // destroys its GameObject.
            NetworkManager.Instance.RemoveSet(deckId);
        }
    }

    public void AddingSharedDeck(SharedDeck sharedDeck)
    {
        // addingDeck stays true while the whole pack is added, and ReOrder runs once at the end.
        addingDeck = true;
        foreach (var card in sharedDeck.pack)
        {
            // A card with the same id already on a table deck is first given away from the deck
            // that holds it.
            NetworkManager.Instance.RemoveCard(card.id);
            NetworkCard netCard = CardsManager.Instance.CreateNetCardWithId(card.id, card.owner);
            base.AddCard(netCard);
            if (!card.state)
            {
                netCard.FlipSync();
            }
            netCard.transform.localRotation = Quaternion.Euler(Vector3.forward * card.rotAngle);
        }
        addingDeck = false;
        ReOrder();
    }
    public override void PickUp()
    {
        NetworkManager.Instance.RequestPickUpDeck(deckId, CardsManager.Instance.handDeck.transform.position);
    }

    public override Deck Split(int number, bool rightSpawn)
    {
        // Both parts must hold a card: with 10 cards, number has to be 1 to 9, otherwise nothing
        // is split and null is returned.
        if (number <= 0 || number >= deck.Count)
        {
            return null;
        }

        int numberOfCards = deck.Count;

        Deck newDeck = CardsManager.Instance.CreateNewSet();
        Vector3 deviation;

        if (rightSpawn)
        {
            deviation = Vector3.right * 1.2f;
        }
        else
        {
            deviation = Vector3.left * 1.2f;
        }

        // Takes number cards from the end of the list: with 10 cards and number 3, i runs 9, 8, 7.
        for (int i = numberOfCards - 1; i > numberOfCards - number - 1; i--)
        {
            deck[i].transform.position = transform.position + deviation;
            newDeck.AddCard(deck[i]);
        }

        // Those cards were added last-first, so reversing puts them back in their old order.
        newDeck.deck.Reverse();
        StopAllCoroutines();
        newDeck.OrganizeDeck();
        newDeck.uiManager.HideCanvas();

        // The new deck is announced to the other clients at once so all tables show the split; a
        // share being dealt goes to its player instead.
        if (!NetworkManager.Instance.distributing) NetworkManager.Instance.RequestPlaceDeckOnTable(newDeck, newDeck.transform.position);

        return newDeck;
    }

    protected override IEnumerator FlipAnimation()
    {
        DisableInteraction();
        // The list is reversed at once, and each card then moves to its new depth, -i/10 on z,
        // while it turns.
        deck.Reverse();
        int i = 0;
        Vector3 destination = Vector3.left * 1.5f;
        Vector3 current = Vector3.zero;

        // Ten frames of sliding at 20 units a second toward x = -1.5, each card keeping its own z.
        while (i < 10)
        {
            i++;
            current = Vector3.MoveTowards(current, destination, 20 * Time.deltaTime);
            foreach (Card c in deck)
            {
                current.z = c.transform.localPosition.z;
                c.transform.localPosition = current;
            }
            yield return new WaitForEndOfFrame();
        }
        i = 0;
        foreach (Card card in deck)
        {
            current = Vector3.zero;
            current.z = -i / 10f;
            StartCoroutine(card.PickAndMoveCard(current));
            // Passing i sends RotateCard down its FlipSync path, so each card's face is swapped
            // locally without a new request.
            StartCoroutine(card.RotateCard(true, i));
            i++;
            // The cards start 2 / Count seconds apart, about two seconds for the whole deck.
            yield return new WaitForSeconds(2f / deck.Count);
        }
        yield return new WaitForSeconds(0.6f);
        EnableInteraction();
        NetworkManager.Instance.RequestUpdateDeck(this, transform.position);
    }

    protected override IEnumerator ShowAnimation()
    {
        DisableInteraction();
        int i = 0;
        foreach (Card card in deck)
        {
            StartCoroutine(card.RotateCard(true));
            i++;
            yield return new WaitForSeconds(2f / deck.Count);
        }
        yield return new WaitForSeconds(0.8f);
        EnableInteraction();
        NetworkManager.Instance.RequestUpdateDeck(this, transform.position);
    }

    protected override IEnumerator HideAnimation()
    {
        DisableInteraction();
        int i = 0;
        foreach (Card card in deck)
        {
            StartCoroutine(card.RotateCard(false));
            i++;
            yield return new WaitForSeconds(2f / deck.Count);
        }
        yield return new WaitForSeconds(0.8f);
        EnableInteraction();
        NetworkManager.Instance.RequestUpdateDeck(this, transform.position);
    }

    protected override IEnumerator ShuffleAnimation()
    {
        DisableInteraction();
        deck.Reverse();
        int i = 0;
        foreach (Card card in deck)
        {
            i++;
            // i counts from 1, so odd positions, the first included, go left and even ones go
            // right, each keeping its depth.
            if (i % 2 == 0)
            {
                StartCoroutine(card.MoveCard(Vector3.forward * card.transform.localPosition.z + Vector3.right * 1.2f));
            }
            else
            {
                StartCoroutine(card.MoveCard(Vector3.forward * card.transform.localPosition.z + Vector3.left * 1.2f));
            }
            yield return new WaitForSeconds(2f / deck.Count);
        }
        deck = CardsManager.Instance.Shuffle(deck);
        ResetToCenter();
        yield return new WaitForSeconds(0.6f);
        EnableInteraction();
        NetworkManager.Instance.RequestUpdateDeck(this, transform.position);
    }

    IEnumerator ShuffleAnimation2()
    {
        DisableInteraction();
        foreach (Card card in deck)
        {
            // Cards split by the parity of their id, even ids to the right, not by their place in
            // the deck.
            if (card.cardId % 2 == 0)
            {
                StartCoroutine(card.MoveCard(Vector3.right * 1f));
            }
            else
            {
                StartCoroutine(card.MoveCard(Vector3.left * 1f));
            }
        }
        yield return new WaitForSeconds(0.5f);
        StopAllCoroutines();
        deck = CardsManager.Instance.Shuffle(deck);
        ReOrder();
        yield return new WaitForSeconds(0.2f);

        EnableInteraction();
        NetworkManager.Instance.RequestUpdateDeck(this, transform.position);
    }
    IEnumerator ShuffleAnimation3()
    {
        DisableInteraction();
        foreach (Card card in deck)
        {
            if (card.cardId % 2 == 0)
            {
                StartCoroutine(card.MoveCard(Vector3.right * 1f));
            }
            else
            {
                StartCoroutine(card.MoveCard(Vector3.left * 1f));
            }
        }
        yield return new WaitForSeconds(0.5f);
        StopAllCoroutines();
        deck = CardsManager.Instance.Shuffle(deck);
        ReOrder();

        NetworkManager.Instance.RequestUpdateDeck(this, transform.position);
        EnableInteraction();
    }
}
