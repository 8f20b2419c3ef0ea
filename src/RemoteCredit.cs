/// <summary>
/// A reward granted from outside the game (console credit): an amount of a product type, such as
/// "Gems", with a message for the player.
/// </summary>
public class RemoteCredit
{
    public int Quantity { get; set; }
    public string ProductType { get; set; }
    public string Message { get; set; }
}
