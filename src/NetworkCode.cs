public enum NetworkCode
{
    Request,
    CardPassed,
    SendingUserList,
    Flipkard,
    DeckUpdated,
    DeckTaken,
    CardTaken,
    DeckHanded,
    CardHanded,
    Log
}

public enum ClientRequest
{
    PickCard,
    PickDeck,
    HandCard,
    HandDeck,
    DeckUpdated,
    FlipCard,
    AddDeck,
    SpawnMutilplePacket = AddDeck
}
