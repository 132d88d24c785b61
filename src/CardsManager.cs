using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the cards and the sets (local decks) from their prefabs and keeps the local sets. Offline it
/// lays out and shuffles the deck itself, as Server does for a host.
/// </summary>
public class CardsManager : MonoBehaviour
{
    public static CardsManager Instance;
    public HandDeck handDeck;
    [SerializeField] private Card cardPrefab;
    [SerializeField] private NetworkCard networkCardPrefab;
    [SerializeField] private Deck deckPrefab;
    [SerializeField] private NetworkDeck networkDeckPrefab;
    [SerializeField] private List<Sprite> cardSprites;
    [SerializeField] private Sprite backSprite;

    List<Deck> sets = new List<Deck>();

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (NetworkManager.Offline)
        {
            CreateDeck();
            ShuffleDecks();
        }
    }

    /// <summary>
    /// The 52 cards in one new set where this object stands. The id gives the suit (id / 13) and the
    /// number (id % 13).
    /// </summary>
    public void CreateDeck()
    {
        Deck set = CreateNewSet();
        set.transform.position = transform.position;
        string owner = NetworkManager.myData == null ? "" : NetworkManager.myData.playerName;
        for (int id = 0; id < 52; id++)
        {
            set.AddCardWithNoParent(CreateCardWithId(id, owner));
        }
    }

    public List<int> GetCardsIdList()
    {
        List<int> ids = new List<int>();
        foreach (Deck set in sets)
        {
            foreach (Card card in set.deck)
            {
                ids.Add(card.cardId);
            }
        }
        foreach (Card card in handDeck.deck)
        {
            ids.Add(card.cardId);
        }
        return ids;
    }

    /// <summary>
    /// Shuffles every set at once, without the animation.
    /// </summary>
    public void ShuffleDecks()
    {
        foreach (Deck set in sets)
        {
            set.deck = Shuffle(set.deck);
            set.OrganizeDeck();
        }
    }

    public List<Card> Shuffle(List<Card> cards)
    {
        List<Card> left = new List<Card>(cards);
        List<Card> shuffled = new List<Card>();
        while (left.Count > 0)
        {
            int i = Random.Range(0, left.Count);
            shuffled.Add(left[i]);
            left.RemoveAt(i);
        }
        return shuffled;
    }

    public Deck CreateNewSet()
    {
        Deck set = Instantiate(deckPrefab);
        sets.Add(set);
        return set;
    }

    public NetworkDeck CreateNewNetworkSet(int index)
    {
        NetworkDeck set = Instantiate(networkDeckPrefab);
        set.deckId = index;
        NetworkManager.Instance.decks.Add(set);
        return set;
    }

    public void RemoveSet(Deck deck)
    {
        sets.Remove(deck);
        Destroy(deck.gameObject);
    }

    public Card CreateCardWithId(int id, string owner)
    {
        return SetUpCard(Instantiate(cardPrefab), id, owner);
    }

    public NetworkCard CreateNetCardWithId(int id, string owner)
    {
        return SetUpCard(Instantiate(networkCardPrefab), id, owner);
    }

    T SetUpCard<T>(T card, int id, string owner) where T : Card
    {
        card.Instantiate((Suits)(id / 13), (CardNumbers)(id % 13), id, cardSprites[id], backSprite, owner);
        return card;
    }

    public void HideMenus()
    {
        foreach (Deck set in sets)
        {
            set.uiManager.HideCanvas();
        }
    }
}
