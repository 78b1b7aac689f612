/*
 * Data record for a Defi: id, DefiType, integer target, explanation text and reward.
 */
using System;

namespace quarefen.jalrolix.commons.models
{
    public class Defi
    {
        public int id;
        public DefiType type;
        public int target;
        public String explaination;
        public int reward;
    }
}
