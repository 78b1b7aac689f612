/*
 * Data class whose only content is a name string.
 */
namespace quarefen.jalrolix.commons.models
{
    public class Quest
    {
        public string name;
    }
}
