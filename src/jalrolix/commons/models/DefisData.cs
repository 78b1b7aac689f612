/*
 * Holds a list of Defi records alongside three integer completion counters, with no logic of its
 * own.
 */
using System.Collections.Generic;

namespace quarefen.jalrolix.commons.models
{
    public class DefisData
    {
        public List<Defi> defis;
        public int defiClanCompleted;
        public int defiWokiCompleted;
        public int defiBonusCompleted;

    }
}
