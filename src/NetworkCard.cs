/*
 * A table card whose flip goes over the network: Flip only sends FlipCardRequest with the card id
 * and current hidden value, and FlipSync applies the base flip locally. RotateCard turns the card
 * edge-on, swaps its face, and turns it back.
 */
using System.Collections;
using UnityEngine;

public class NetworkCard : Card
{
    public override void Flip()
    {
        NetworkManager.Instance.FlipCardRequest(cardId, hidden);
    }

    public override void Instantiate(Suits suit, CardNumbers cardNumber, int cardId, Sprite sprite, Sprite backSide, string owner)
    {
        base.Instantiate(suit, cardNumber, cardId, sprite, backSide, owner);
        name = "Net:"+System.Enum.GetName(typeof(CardNumbers), cardNumber) + " of " + System.Enum.GetName(typeof(Suits), suit);
    }

    public void FlipSync()
    {
        // Calls base.Flip directly, so unlike Flip it sends no request.
        base.Flip();
    }

    public override IEnumerator RotateCard(bool show, int i = -1)
    {
        Vector3 originalRot = transform.localRotation.eulerAngles;
        float timePassed = 0f;
        // At 270 degrees a second, 0.33 seconds turns an upright card about 89 degrees before the
        // snap to edge-on.
        while (timePassed < 0.33f)
        {
            timePassed += Time.deltaTime;
            transform.localRotation = Quaternion.RotateTowards(transform.localRotation, Quaternion.Euler(originalRot.x, -90f, originalRot.z), 270f * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        transform.localRotation = Quaternion.Euler(originalRot.x, 90f, originalRot.z);
        // A non-negative i, as the deck's FlipAnimation passes, swaps the face through FlipSync
        // instead of Show or Hide.
        if (i < 0)
        {
            if (show)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
        else
        {
            FlipSync();
        }
        AudioManager.PlayFlipSound();
        while (timePassed < 0.65f)
        {
            timePassed += Time.deltaTime;
            transform.localRotation = Quaternion.RotateTowards(transform.localRotation, Quaternion.Euler(originalRot.x, 0f, originalRot.z), 270f * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        transform.localRotation = Quaternion.Euler(originalRot);
        Debug.Log("done animation");
    }
}
