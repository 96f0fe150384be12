using Soldevo.RestServer.Contract.Shop;

namespace pelsalin
{
    /// <summary>
    /// The logged-in user with the event and point of sale chosen at login; Id is the session's
    /// SessionStart ID.
    /// </summary>
    public class LoginSession
    {
        public LoginSession(string id, UserDto user, ShopEventDto shopEvent, ShopPointOfSalesDto pointOfSale)
        {
            Id = id;
            User = user;
            Event = shopEvent;
            PointOfSale = pointOfSale;
        }

        public string Id { get; }

        public UserDto User { get; }

        public ShopEventDto Event { get; }

        public ShopPointOfSalesDto PointOfSale { get; }
    }
}
