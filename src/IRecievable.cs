using UnityEngine;

public interface IRecievable
{
    void OnAddCard(Card card);
    void OnAddDeck(Deck deck);
    void RePositioned(Card card, Vector3 position);
    void OnSelectedObjectHoverOverThis(GameObject selectedObject, Vector3 mousePosition);
}
