/*
 * Plain leaderboard models: PublicProfile rows are grouped into a Leaderboard of top rows plus the
 * rows around the player, and Leaderboards bundles the global, clan and circles boards.
 */
using System;
using System.Collections.Generic;

namespace quarefen.jalrolix.commons.models
{
    public class PublicProfile : IEquatable<PublicProfile>, IComparable<PublicProfile>
    {
        public int id;
        public string name;
        public int rank;
        public HubyClanData clan;
        public int lux;

        /// <summary>
        /// Sorts by rank ascending, and within one rank by lux descending: for two rank-3 rows with
        /// lux 500 and 200, -(500.CompareTo(200)) is -1, so the 500 row comes first.
        /// </summary>
        public int CompareTo(PublicProfile other)
        {
            if (rank == other.rank)
            {
                return -lux.CompareTo(other.lux);
            }
            return rank.CompareTo(other.rank);
        }

        /// <summary>
        /// Equality looks only at rank; id, name, clan and lux are ignored.
        /// </summary>
        public bool Equals(PublicProfile other)
        {
            return rank == other.rank;
        }
    }

    public class AroundPlayer
    {
        public PublicProfile previous;
        public PublicProfile me;
        public PublicProfile next;
    }

    public class Leaderboard
    {
        public List<PublicProfile> top;
        public AroundPlayer around;
    }

    public class Leaderboards
    {
        public Leaderboard global;
        public Leaderboard clan;
        /// <summary>
        /// Only ever set to an empty board that holds the player's own row.
        /// </summary>
        public Leaderboard circles;
    }

    public class LeaderboardSearchList
    {
        public List<PublicProfile> SearchResult;
    }
}
