/*
 * Represents one playing card whose sprite shows either its front or its back, and moves it in
 * local space through coroutines that a Deck or the card itself can run. Instantiate must be
 * called first, because it caches the SpriteRenderer that Show and Hide swap sprites on. The first
 * time the front is shown, the card can notify the network layer. The rotation coroutine swaps the
 * sprite halfway through its turn, while the card is close to edge-on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Card : MonoBehaviour
{
    public int cardId;

    public Suits suit { get; private set; }
    public CardNumbers cardNumber { get; private set; }
    public bool hidden { get; private set; }
    public SpriteRenderer spriteRenderer { get; private set; }
    public string owner;
    public GameObject ownerNameBox;
    [SerializeField] public GameObject outLine;
    [SerializeField] private Text ownerName;

    private Sprite backSide;
    private Sprite frontSide;
    private bool seen = false;
    public bool isInHand;

    /// <summary>
    /// Cards start face-down. The GameObject name becomes the card number's enum name, then " of ",
    /// then the suit's enum name.
    /// </summary>
    public virtual void Instantiate(Suits suit, CardNumbers cardNumber, int cardId, Sprite sprite, Sprite backSide, string owner)
    {
        hidden = true;
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = backSide;
        frontSide = sprite;
        this.backSide = backSide;
        this.cardId = cardId;
        this.suit = suit;
        this.cardNumber = cardNumber;
        ownerName.text = this.owner = owner;
        name = System.Enum.GetName(typeof(CardNumbers), cardNumber) + " of " + System.Enum.GetName(typeof(Suits), suit);
    }

    public virtual void Flip()
    {
        if (hidden) Show();
        else Hide();
    }

    public void Show()
    {
        hidden = false;
        spriteRenderer.sprite = frontSide;
        // seen is never reset, so the network is told at most once per card. It is told only when
        // flip alerts are on, a NetworkManager exists and the card has no NetworkCard component.
        if (!seen)
        {
            seen = true;
            if (NetworkManager.flipAlert && NetworkManager.Instance != null && GetComponent<NetworkCard>() == null)
            {
                NetworkManager.Instance.SeenCard();
            }
        }
    }

    public void Hide()
    {
        hidden = true;
        spriteRenderer.sprite = backSide;
    }

    /// <summary>
    /// Relies on the card being parented under a deck's cardsHolder, whose parent carries the Deck.
    /// The card leaves that deck's list before its object is destroyed, so a deck emptied this way
    /// is removed as a set.
    /// </summary>
    public void GiveAwayCard()
    {
        transform.parent.parent.GetComponent<Deck>().RemoveCard(this);
        Destroy(gameObject);
    }

    public IEnumerator MoveCard(Vector3 finalDestination)
    {
        // Stops coroutines hosted on this card's own component. A coroutine that a Deck started
        // with this iterator is hosted by the Deck, so it is untouched.
        StopAllCoroutines();
        // MoveTowards lands exactly on the target, so the equality test ends the loop. At 10 units
        // per second, a 1.2 unit move takes about 0.12 s.
        while (transform.localPosition != finalDestination)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, finalDestination, Time.deltaTime * 10);
            yield return new WaitForEndOfFrame();
        }
    }

    public IEnumerator PickAndMoveCard(Vector3 finalDestination)
    {
        StopAllCoroutines();
        // Lifts the card 4 units toward negative z, the direction in which Deck stacks later
        // cards, and 1 unit right, before it slides to its final spot.
        Vector3 IntermediatePosition = transform.localPosition + Vector3.back * 4 + Vector3.right;
        while (transform.localPosition != IntermediatePosition)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, IntermediatePosition, Time.deltaTime * 10);
            yield return new WaitForEndOfFrame();
        }
        while (transform.localPosition != finalDestination)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, finalDestination, Time.deltaTime * 10);
            yield return new WaitForEndOfFrame();
        }
    }

    public virtual IEnumerator RotateCard(bool show, int i = -1)
    {
        float timePassed = 0;
        while (timePassed < 0.33f)
        {
            timePassed += Time.deltaTime;
            // Turns toward y -90 at 270 degrees per second for about 0.33 s, roughly 89 degrees,
            // so the card ends near edge-on.
            transform.localRotation = Quaternion.RotateTowards(transform.localRotation, Quaternion.Euler(transform.localRotation.eulerAngles.x, -90, transform.localRotation.eulerAngles.z), 270 * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        // Snapping to +90 keeps the card edge-on, but the second half then rotates back from the
        // opposite side, so the swapped sprite turns into view.
        transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, 90, transform.localRotation.eulerAngles.z);
        // With i below zero the face follows show. With i zero or above, Flip toggles whatever the
        // card currently shows.
        if (i < 0)
        {
            if (show) Show();
            else Hide();
        }
        else
        {
            Flip();
        }
        AudioManager.PlayFlipSound();
        timePassed = 0;
        while (timePassed < 0.33f)
        {
            timePassed += Time.deltaTime;
            transform.localRotation = Quaternion.RotateTowards(transform.localRotation, Quaternion.Euler(transform.localRotation.eulerAngles.x, 0, transform.localRotation.eulerAngles.z), 270 * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        // Clears any leftover x tilt and ends with y at 0, keeping only the z tilt a Deck gave the
        // card.
        transform.localRotation = Quaternion.Euler(0, 0, transform.localRotation.eulerAngles.z);
    }
}
