public enum Suits
{
    Spades,
    Hearts,
    Diamonds,
    Clubs
}

public enum CardNumbers
{
    Ace,
    Two,
    Three,
    Four,
    Five,
    Six,
    Seven,
    Eight,
    Nine,
    Ten,
    Jack,
    Queen,
    King
}
