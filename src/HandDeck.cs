/*
 * Holds the player's hand, a Deck whose cards fan out in an arc ordered left to right by x. Cards
 * join at the pointer's x, at the end, or by appending; each path ends in ReOrder, which animates
 * every card to the slot given by CalculatePosition and CalculateRotation. The addingDeck flag
 * batches a deck merge. Networked cards and decks dropped here become pickup requests instead of
 * local moves.
 */
using System;
using System.Collections;
using UnityEngine;

public class HandDeck : Deck, IRecievable, IDraggable
{
   
    public override void AddCard(Card card)
    {
        

        //if parent is another deck
        if (!addingDeck && card.transform.parent != null && card.transform.parent != cardsHolder)
        {
            // The owning deck is found through the holder's parent, because a card sits under a
            // deck's cardsHolder.
            card.transform.parent.parent.GetComponent<Deck>().RemoveCard(card);
        }

        card.transform.parent = cardsHolder;
        // Inserted by the card's current world x.
        PlaceCard(card, card.transform.position);
    }

    public void AddNewCard(Card card)
    {

        //adding a card to hand probably from a deck form table
        card.transform.localScale = Vector3.one*transform.localScale.x/5;
        card.transform.parent = cardsHolder;
        card.transform.rotation = Quaternion.identity;
        card.isInHand = true;
        deck.Add(card);
        ReOrder();
    }

    public void AddCardAtEnd(Card card)
    {
        //if parent is another deck
        if (!addingDeck && card.transform.parent != null && card.transform.parent != cardsHolder)
        {
            Deck pack = card.transform.parent.parent.GetComponent<Deck>();
            Debug.Log("err");
            pack.RemoveCard(card);

        }


        card.transform.parent = cardsHolder;
        card.isInHand = true;
        deck.Add(card);


        // During AddDeck, layout waits for the single ReOrder at the end.
        if (!addingDeck)
        {
            ReOrder();
        }
    }

    public override void RemoveCard(Card card)
    {
        // A null card only triggers a relayout of the hand.
        if (card == null)
        {
            ReOrder();
            return;
        }

        // Cards that are not in this hand are ignored.
        if (!deck.Contains(card))
        {
            return;
        }

        if (card != null)
        {
            card.isInHand = false;
            deck.Remove(card);            
        }

        if (deck.Count > 0)
        {
            ReOrder();
        }
    }

    public void EmptyHand()
    {
        // Destroys every card object before clearing the list, so the list is not changed during
        // the loop.
        foreach(var item in deck)
        {
            Destroy(item.gameObject);
        }
        deck.Clear();
    }
    /// <summary>
    /// Inserts before the first card whose world x exceeds position.x. Example: with cards at x 1,
    /// 2 and 3 and position.x 2.5, the index is 2. If no card lies further right, the loop ends
    /// with index equal to Count and the card is appended; an empty hand takes this path too.
    /// </summary>
    public void PlaceCard(Card card, Vector3 position)
    {
        int index = 0;
        foreach(var item in deck)
        {
            if(position.x < item.transform.position.x)
            {
                deck.Insert(index, card);
                break;
            }
            index++;
        }
        if(index == deck.Count)
        {
            deck.Add(card);
        }
        card.isInHand=true;

        if (!addingDeck)
        {
            ReOrder();
        }
    }

    protected override void ReOrder()
    {
        // Stops card moves already running on this component, so an older target cannot compete
        // with the new slot.
        StopAllCoroutines();

        EnableInteraction();

        int i = 0;
        foreach (Card item in deck)
        {
            item.ownerNameBox.SetActive(false);
            item.outLine.SetActive(false);
            item.transform.localRotation = CalculateRotation(i, deck.Count);
            // Each card is nudged 1/8 unit along its own tilted up direction.
            StartCoroutine(item.MoveCard(CalculatePosition(i, deck.Count) + item.transform.localRotation * Vector3.up / 8));
            i++;
        }
    }

    public override void FlipDeck()
    {
        base.FlipDeck();
    }

    protected override IEnumerator FlipAnimation()
    {
        // Interaction stays off while the cards turn one by one.
        DisableInteraction();
        
        int i = 0;

        foreach (var item in deck)
        {
            StartCoroutine(item.RotateCard(true,i));
            item.transform.localRotation = CalculateRotation(i, deck.Count);
            i++;
            // The cards start 2 / Count seconds apart, about two seconds for the whole hand.
            yield return new WaitForSeconds(2f / deck.Count);
        }
        // Then waits Count/50 seconds, e.g. 0.2 s for 10 cards, before interaction returns.
        yield return new WaitForSeconds(deck.Count / (50f));
        EnableInteraction();
    }

    protected override IEnumerator ShowAnimation()
    {
        DisableInteraction();
        
        int i = 0;

        foreach (var item in deck)
        {
            // Same pacing as FlipAnimation, but RotateCard gets -1 instead of the card's index.
            StartCoroutine(item.RotateCard(true,-1));
            item.transform.localRotation = CalculateRotation(i, deck.Count);
            i++;
            yield return new WaitForSeconds(2f / deck.Count);
        }
        yield return new WaitForSeconds(deck.Count/(50f));
        EnableInteraction();
    }

    protected override IEnumerator HideAnimation()
    {
        DisableInteraction();

        int i = 0;

        foreach (var item in deck)
        {
            StartCoroutine(item.RotateCard(false,-1));
            item.transform.localRotation = CalculateRotation(i, deck.Count);
            i++;
            yield return new WaitForSeconds(2f / deck.Count);
        }
        yield return new WaitForSeconds(deck.Count/(50f));
        EnableInteraction();
    }

    /// <summary>
    /// Collapses every card to the holder origin and waits one second with the shuffle sound. It
    /// then takes the shuffled list from CardsManager and fans it out again; ReOrder also
    /// re-enables interaction.
    /// </summary>
    protected override IEnumerator ShuffleAnimation()
    {
        DisableInteraction();
        foreach (var item in deck)
        {
            StartCoroutine(item.MoveCard(Vector3.zero));
            item.transform.rotation = Quaternion.identity;
        }

        AudioManager.PlayShuffleSound();
        yield return new WaitForSeconds(1f);

        deck = CardsManager.Instance.Shuffle(deck);
        AudioManager.StopShuffleSound();
        ReOrder();
    }


    /// <summary>
    /// Gives the slot for card i of n. x spreads around the centre index n/2 (integer division), y
    /// follows a cosine arch, and each later card sits 0.1 further along -z. Example: with n = 10
    /// and i = 0, x = -5/18 ≈ -0.278, the angle is -5·18° = -90° so y = 0.1, and z = 0; the centre
    /// card i = 5 gets x 0, y 0.14 and z -0.5.
    /// </summary>
    private Vector3 CalculatePosition(int i,int numberOfcards)
    {
        return new Vector3((i - numberOfcards / 2) / (1.8f * numberOfcards), Mathf.Cos(
             Mathf.Deg2Rad * (i - numberOfcards / 2) * (360 / (numberOfcards + 10))) * 0.04f + 0.1f, -i / 10f);
    }

    /// <summary>
    /// Tilts 3 degrees per slot away from the centre: with n = 10, i = 0 gets +15° and i = 9 gets
    /// -12°.
    /// </summary>
    private Quaternion CalculateRotation(int i,int numberOfCards)
    {
        return Quaternion.Euler(0, 0, -(i - numberOfCards / 2) * 3);
    }

    public void OnAddCard(Card card)
    {
        // Rescaled to hand size before the networked check, so both paths see the new scale.
        card.transform.localScale = Vector3.one * transform.localScale.x / 5;
        if (card.GetComponent<NetworkCard>() != null)
        {
            NetworkManager.Instance.RequestPickUpCard(card.cardId, card.hidden, card.transform.position);
            return;
        }

        AddCard(card);
    }

    public override void AddDeck(Deck pack)
    {
        // With addingDeck set, AddCardAtEnd neither removes cards from the source deck nor lays
        // out per card. The source list is cleared in one go afterward, and the hand is laid out
        // once.
        addingDeck = true;
        foreach (Card card in pack.deck)
        {
            AddCardAtEnd(card);
        }
        pack.deck.Clear();
        addingDeck = false;
        pack.RemoveCard(null);
        ReOrder();
    }
    public void OnAddDeck(Deck deck)
    {
        // A networked deck becomes a pickup request; a local deck is scaled to hand size and
        // merged.
        if(deck.GetComponent<NetworkDeck>() != null)
        {
            NetworkManager.Instance.RequestPickUpDeck(deck.deckId, deck.transform.position);
            return;
        }
        deck.transform.localScale = Vector3.one * transform.localScale.x / 5;
        AddDeck(deck);
    }

    /// <summary>
    /// Lays out the hand again, then inserts the card by position if it is not yet a member.
    /// </summary>
    public void RePositioned(Card card,Vector3 position)
    {
        ReOrder();
        if (!deck.Contains(card))
        {
            PlaceCard(card, position);
        }
    }

    /// <summary>
    /// Grabbing the hand lifts all of it out: a new set takes every card, moves to the pointer,
    /// starts its own drag and becomes the player's selected object.
    /// </summary>
    public void OnSelected(Vector2 position)
    {
        Deck pack = CardsManager.Instance.CreateNewSet();
        pack.AddDeck(this);
        pack.OrganizeDeck();
        pack.transform.position = position;
        pack.GetComponent<DeckMovement>().OnSelected(position);
        PlayerController.Instance.selectedObject = pack.gameObject;
    }

    public  void OnDragged(Vector3 position)
    {
    }

    public  void OnDoubleClick()
    {
    }

    public  void OnLetGo(Vector2 position)
    {
    }

    public  void OnCancelMovement()
    {
    }

    public void OnSelectedObjectHoverOverThis(GameObject selectedObject,Vector3 mousePosition)
    {
        Card card = selectedObject.GetComponent<Card>();
        
        if (card != null)
        {
            

            // The card is briefly parented to the holder so AcceptCard measures it in hand space.
            // It then goes back under its old parent, with scale set to cancel that parent's
            // parent x scale.
            Transform parent = card.transform.parent;
            card.transform.parent = cardsHolder;
            AcceptCard(card,mousePosition.x);
            card.transform.parent = parent;
            card.transform.localScale = Vector3.one/parent.parent.localScale.x;
        }
    }

    /// <summary>
    /// Lays out Count + 2 slots without changing the list. Cards left of position keep their slots;
    /// the first card right of it gives its slot to the new card, and it and every later card move
    /// one slot along. Example: with 3 cards and the pointer between the first and second, the new
    /// card takes slot 1 and the others slots 0, 2 and 3, out of 5.
    /// </summary>
    protected void AcceptCard(Card cardToBeAdded,float position)
    {
        int index = 0;
        bool notPlaced = true;
        foreach (Card item in deck)
        {
            Vector3 mockPosition = CalculatePosition(index, deck.Count + 2);
            if (notPlaced  && position < item.transform.position.x )
            {
                cardToBeAdded.transform.localRotation = CalculateRotation(index, deck.Count + 2);
                cardToBeAdded.transform.localPosition = mockPosition + cardToBeAdded.transform.localRotation * Vector3.up / 5;
                notPlaced = false;
                index++;
                mockPosition = CalculatePosition(index, deck.Count + 2);
            }
            item.transform.localRotation = CalculateRotation(index, deck.Count + 2);
            item.transform.localPosition = mockPosition + item.transform.localRotation * Vector3.up / 8;
            index++;
        }
    }
}
