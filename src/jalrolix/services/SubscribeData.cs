/*
 * Holds only a login string, with no logic of its own.
 */
namespace quarefen.jalrolix.services
{
    public class SubscribeData
    {
        public string login;
    }
}
