/*
 * Holds an ordered stack of Card objects parented under cardsHolder. List order runs from bottom
 * to top, and each later card sits a tenth further toward negative z. Cards move between decks
 * through AddCard, AddDeck and RemoveCard, and a deck that empties hands itself to
 * CardsManager.RemoveSet. Flip, shuffle, show and hide run as coroutines on the deck, between
 * DisableInteraction and EnableInteraction, so controls and card colliders are off while cards
 * move. Cards find their deck through transform.parent.parent, so cardsHolder must be a direct
 * child of the deck object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Deck : MonoBehaviour
{
    /// <summary>
    /// While true, AddCard skips removing the card from its old deck and skips the random scatter.
    /// AddDeck sets it around a batch.
    /// </summary>
    public bool addingDeck = false;
    public int deckId;
    public List<Card> deck = new List<Card>();
    [SerializeField] protected Transform cardsHolder;  //parent of cards and where cards stand on
    [SerializeField] public DeckUiManager uiManager; // ui of cards when clicked on it
    [SerializeField] private float spreadFactor; // how much the cards spread when you add them (manupulates creation)
    [SerializeField] protected Text count;


    /// <summary>
    /// Parents and stacks the card at once without scatter, and does not remove it from any deck it
    /// was in.
    /// </summary>
    public void AddCardWithNoParent(Card card)
    {
        card.transform.parent = cardsHolder;
        card.transform.localScale = Vector3.one;
        deck.Add(card);
        ReOrder();
        OrganizeDeck();
    }

    //used when you  pass of card to the other field or deck
    public virtual void AddCard(Card card)
    {
        // A card already in another deck leaves that deck first. Hand cards and batch adds skip
        // this step.
        if (!addingDeck && card.transform.parent != null && !card.isInHand)
        {
            card.transform.parent.parent.GetComponent<Deck>().RemoveCard(card);
        }
        Vector3 position = card.transform.position;
        // The first card decides where the deck stands: at the card's x and y, with z 0.
        if (deck.Count == 0)
        {
            position.z = 0;
            transform.position = position;
        }
        card.isInHand = false;
        deck.Add(card);

        if (!addingDeck)
        {
            position = transform.position;
            // Each scattered card lands within spreadFactor of the deck centre on x and y. It is
            // tilted by a whole number of degrees from -15 to 14.
            position.x += Random.Range(-spreadFactor, spreadFactor);
            position.y += Random.Range(-spreadFactor, spreadFactor);
            position.z = 0;
            card.transform.position = position;
            card.transform.parent = cardsHolder;
            card.transform.rotation = Quaternion.Euler(0, 0, Random.Range(-15, 15));

            ReOrder();
        }
        else
        {
            card.transform.position = transform.position;
            card.transform.parent = cardsHolder;
        }
        card.ownerNameBox.SetActive(false);
        card.transform.localScale = Vector3.one;
    }

    public void Destribute(bool rightSafe)
    {
        // Does nothing unless OfflineNetwork.NetworkManager.current is set. The dealing itself is
        // done by NetworkManager.Instance.
        if (OfflineNetwork.NetworkManager.current != null)
        {
            NetworkManager.Instance.DistributeCards(this, rightSafe);
        }
    }
    public virtual void PickUp()
    {
        CardsManager.Instance.handDeck.AddDeck(this);
    }

    public virtual void AddDeck(Deck pack)
    {
        // addingDeck keeps AddCard from calling pack.RemoveCard, which would change pack.deck
        // while this loop enumerates it.
        addingDeck = true;
        foreach (Card card in pack.deck)
        {
            AddCard(card);
        }
        pack.deck.Clear();
        addingDeck = false;
        // pack.deck is already empty, so passing null only triggers the empty-deck path, and
        // CardsManager removes the old pack.
        pack.RemoveCard(null);
        ReOrder();
    }

    //used when an card is no longer needed
    public virtual void RemoveCard(Card card)
    {
        // A null card is allowed and only re-checks the count.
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
            CardsManager.Instance.RemoveSet(this);
        }
    }

    protected virtual void ReOrder()
    {
        int i = 0;
        foreach (Card card in deck)
        {
            card.outLine.SetActive(false);
            Vector3 localPosition = card.transform.localPosition;
            // For example, three cards get z 0, -0.1 and -0.2, so the last card in the list is
            // nearest negative z.
            localPosition.z = -i / 10f;
            card.transform.localPosition = localPosition;
            i++;
        }
        transform.rotation = Quaternion.Euler(5, 2, 0);
        count.text = "" + deck.Count;
    }

    /// <summary>
    /// Animated form of ReOrder that also brings each card back to x and y 0 through MoveCard.
    /// </summary>
    protected virtual void ResetToCenter()
    {
        Vector3 zeroPosition = Vector3.zero;
        int i = 0;
        foreach (Card card in deck)
        {
            zeroPosition.z = -i / 10f;
            card.outLine.SetActive(false);
            StartCoroutine(card.MoveCard(zeroPosition));
            i++;
        }
        transform.rotation = Quaternion.Euler(5, 2, 0);
        count.text = "" + deck.Count;
    }


    public virtual void OrganizeDeck()
    {
        int j = 0;
        foreach (Card card in deck)
        {
            // Snaps the cards without animation. The Vector3 is divided, not the int, so j = 3
            // gives z -0.3.
            card.transform.localPosition = Vector3.forward * -j / 10;
            card.transform.rotation = Quaternion.identity;
            j++;
        }
    }
    public virtual void FlipDeck()
    {
        StopAllCoroutines();
        ReOrder();
        StartCoroutine(FlipAnimation());
    }

    public virtual void Shuffle()
    {
        StopAllCoroutines();
        StartCoroutine(ShuffleAnimation());  // you can change this animation into something that you want to be your animation. 
    }

    /// <summary>
    /// Each animation calls this first and EnableInteraction last. The enable side does not reopen
    /// the CardsManager menus closed here.
    /// </summary>
    protected void DisableInteraction()
    {
        uiManager.HideCanvas();
        PlayerController.Instance.PauseControls();
        CardsManager.Instance.HideMenus();
        foreach (Card card in deck)
        {
            card.GetComponent<Collider>().enabled = false;
        }
    }

    protected void EnableInteraction()
    {
        uiManager.ShowCanvas();
        PlayerController.Instance.ResumeControls();
        foreach (Card card in deck)
        {
            card.GetComponent<Collider>().enabled = true;
        }
    }

    public virtual void ShowCards()
    {
        StartCoroutine(ShowAnimation());
    }
    public virtual void HideCards()
    {
        StartCoroutine(HideAnimation());
    }

    public virtual Deck Split(int number, bool rightSpawn)
    {
        // Only a true split is allowed: zero, a negative number or the whole count returns null.
        // This deck therefore never empties and is never removed here.
        if (number <= 0 || number >= deck.Count)
            return null;
        Vector3 deviation;
        int m = deck.Count;
        Deck newDeck = CardsManager.Instance.CreateNewSet();

        if (rightSpawn) deviation = Vector3.right * 1.2f;
        else deviation = Vector3.left * 1.2f;
        // Walks the top number cards from the end backwards. AddCard removes each one from this
        // deck, and removing the last element leaves lower indices in place. With 5 cards and
        // number 2, indices 4 then 3 move.
        for (int i = m - 1; i > m - number - 1; i--)
        {
            deck[i].transform.position = transform.position + deviation;
            newDeck.AddCard(deck[i]);
        }
        // The cards arrived top first, so reversing restores their old order. OrganizeDeck then
        // undoes AddCard's scatter and tilt.
        newDeck.deck.Reverse();
        StopAllCoroutines();
        newDeck.OrganizeDeck();
        newDeck.uiManager.HideCanvas();
        return newDeck;
    }

    public void ShowSelection()
    {
        foreach (Card card in deck)
        {
            card.outLine.SetActive(true);
        }
    }
    public void HideSelection()
    {
        ReOrder();
    }

    public void cutAnimation(int number)
    {
        Vector3 finalDestination = Vector3.zero;
        int m = deck.Count;
        int j = 0;
        foreach (Card card in deck)
        {
            // Lifts the top number cards 5 units further toward negative z. With 5 cards and
            // number 2, indices 3 and 4 go to z -5.3 and -5.4.
            if (j > m - number - 1)
            {
                finalDestination.z = -j / 10f - 5;
                StartCoroutine(deck[j].MoveCard(finalDestination));
            }
            else
            {
                finalDestination.z = -j / 10f;
                StartCoroutine(deck[j].MoveCard(finalDestination));
            }
            j++;
        }
    }

    protected virtual IEnumerator FlipAnimation()
    {
        DisableInteraction();
        // Reversing puts the old top card first, so after restacking it ends at the bottom.
        deck.Reverse();
        int i = 0;
        Vector3 destination = Vector3.left * 1.5f;
        Vector3 current = Vector3.zero;
        // Slides the whole stack left for ten frames, keeping each card's z.
        while (i < 10)
        {
            i++;
            current = Vector3.MoveTowards(current, destination, 20 * Time.deltaTime);
            foreach (Card card in deck)
            {
                current.z = card.transform.localPosition.z;
                card.transform.localPosition = current;
            }
            yield return new WaitForEndOfFrame();
        }
        i = 0;
        foreach (Card card in deck)
        {
            current = Vector3.zero;
            current.z = -i / 10f;
            StartCoroutine(card.PickAndMoveCard(current));
            yield return new WaitForSeconds(0.04f);
            // Passing i makes RotateCard toggle each card's face instead of forcing it shown.
            StartCoroutine(card.RotateCard(true, i));
            i++;
            yield return new WaitForSeconds(2 / deck.Count);
        }
        yield return new WaitForSeconds(deck.Count / 30);
        EnableInteraction();

    }

    protected virtual IEnumerator ShuffleAnimation()
    {
        DisableInteraction();
        AudioManager.PlayShuffleSound();
        deck.Reverse();
        int i = 0;
        foreach (Card card in deck)
        {
            i++;
            // Odd list positions go 1.2 left and even ones 1.2 right, each keeping its z. One card
            // starts every 1/26 s, so 52 cards take 2 s.
            if (i % 2 == 0)
            {
                StartCoroutine(card.MoveCard(Vector3.forward * card.transform.localPosition.z + Vector3.right * 1.2f));
            }
            else
            {
                StartCoroutine(card.MoveCard(Vector3.forward * card.transform.localPosition.z + Vector3.left * 1.2f));
            }
            yield return new WaitForSeconds(1f / 26);
        }
        // Halts the card moves still running on this deck before ResetToCenter starts new ones in
        // the reshuffled order.
        StopAllCoroutines();
        deck = CardsManager.Instance.Shuffle(deck);
        ResetToCenter();
        AudioManager.StopShuffleSound();
        EnableInteraction();
    }

    IEnumerator ShuffleAnimation2()
    {
        DisableInteraction();
        int i = 0;
        foreach (Card card in deck)
        {
            i++;
            if (i % 2 == 0)
            {
                StartCoroutine(card.MoveCard(Vector3.forward * card.transform.localPosition.z + Vector3.right * 1f));
            }
            else
            {
                StartCoroutine(card.MoveCard(Vector3.forward * card.transform.localPosition.z + Vector3.left * 1f));
            }
        }
        // All cards move at once, and the wait grows with the deck: 52 cards wait 0.52 s.
        yield return new WaitForSeconds(deck.Count / 100f);
        StopAllCoroutines();
        deck = CardsManager.Instance.Shuffle(deck);
        ResetToCenter();
        EnableInteraction();
    }

    IEnumerator ShuffleAnimation3()
    {
        DisableInteraction();
        int i = 0;
        foreach (Card card in deck)
        {
            i++;
            if (i % 2 == 0)
            {
                // Unlike the other shuffles, these targets have z 0, so the stack flattens while
                // it is split.
                StartCoroutine(card.MoveCard(Vector3.right * 1));
            }
            else
            {
                StartCoroutine(card.MoveCard(Vector3.left * 1));
            }
        }
        yield return new WaitForSeconds(0.5f);
        StopAllCoroutines();
        deck = CardsManager.Instance.Shuffle(deck);
        ResetToCenter();
        EnableInteraction();
    }

    protected virtual IEnumerator ShowAnimation()
    {
        DisableInteraction();
        foreach (Card card in deck)
        {
            // Stops coroutines hosted on the card itself before this deck starts the rotation.
            card.StopAllCoroutines();
            StartCoroutine(card.RotateCard(true));
            yield return new WaitForSeconds(2 / deck.Count);
        }
        yield return new WaitForSeconds(deck.Count / 50);
        EnableInteraction();
    }
    protected virtual IEnumerator HideAnimation()
    {
        DisableInteraction();
        foreach (Card card in deck)
        {
            card.StopAllCoroutines();
            StartCoroutine(card.RotateCard(false));
            yield return new WaitForSeconds(2 / deck.Count);
        }
        yield return new WaitForSeconds(deck.Count / 50);
        EnableInteraction();
    }
}
