// Stand-in for the game's REST server (in-memory, loopback only): the seed file's shape and the
// state one server instance keeps (users, tokens, collections, decks, quests, boss progress).
using System.Globalization;
using System.Text.Json;

namespace StandIn.Server;

#region Seed file

internal sealed class Seed
{
    public SeedApp App { get; set; } = new();
    public int TokenLifetimeSeconds { get; set; } = 3600;
    public int ScanLux { get; set; } = 50;
    public int RerollsPerUser { get; set; } = 3;
    public string StoryProgression { get; set; } = "0";
    public List<SeedTrophy> Trophies { get; set; } = new();
    public List<SeedQuest> QuestPool { get; set; } = new();
    public Dictionary<string, SeedCard> ScanKeys { get; set; } = new();
    public List<SeedCard> StarterCards { get; set; } = new();
    public List<SeedUser> Users { get; set; } = new();
    public List<SeedStory> Stories { get; set; } = new();
    public List<SeedBoss> Bosses { get; set; } = new();

    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNameCaseInsensitive = true,
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true,
    };

    /// <summary>
    /// Reads the given file; without one, seed.json beside the assembly, then the copy embedded in
    /// the assembly.
    /// </summary>
    public static Seed Load(string? path)
    {
        string json;
        if (!string.IsNullOrEmpty(path))
        {
            json = File.ReadAllText(path);
        }
        else
        {
            var candidates = new[]
            {
                Path.Combine(AppContext.BaseDirectory, "seed.json"),
                Path.Combine(Path.GetDirectoryName(typeof(Seed).Assembly.Location) ?? ".", "seed.json"),
            };
            var found = candidates.FirstOrDefault(File.Exists);
            if (found != null)
            {
                json = File.ReadAllText(found);
            }
            else
            {
                using var stream = typeof(Seed).Assembly.GetManifestResourceStream("StandIn.Server.seed.json")
                    ?? throw new FileNotFoundException("seed.json not found");
                using var reader = new StreamReader(stream);
                json = reader.ReadToEnd();
            }
        }
        return JsonSerializer.Deserialize<Seed>(json, Options) ?? throw new InvalidDataException("empty seed");
    }
}

internal sealed class SeedApp
{
    public string AppId { get; set; } = "";
    public string AppPassword { get; set; } = "";
}

internal sealed class SeedTrophy
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public string Message { get; set; } = "";
    public int Points { get; set; }
    public string Trigger { get; set; } = "";
}

internal sealed class SeedQuest
{
    public int Id { get; set; }
    public string Description { get; set; } = "";
    public int Lux { get; set; }
    public string Type { get; set; } = "scan";
    public string Cible { get; set; } = "";
    public int CibleId { get; set; }
}

internal sealed class SeedCard
{
    public int Id { get; set; }
    public int WokyId { get; set; }
    public int BonusId { get; set; }
    public int PositionX { get; set; }
    public int PositionY { get; set; }
    /// <summary>Clan of the front colour (1 blue, 2 red, 3 yellow), used by "famille" quests.</summary>
    public int Clan { get; set; }
}

internal sealed class SeedOwnedTrophy
{
    public int Id { get; set; }
    public string Date { get; set; } = "";
}

internal sealed class SeedDeck
{
    public int Id { get; set; }
    public string Nom { get; set; } = "";
    public List<int> Cartes { get; set; } = new();
}

internal sealed class SeedUser
{
    public int Id { get; set; }
    public string Pseudo { get; set; } = "";
    public string Password { get; set; } = "";
    public string Mail { get; set; } = "";
    public string Firstname { get; set; } = "";
    public string Lastname { get; set; } = "";
    public string Birthdate { get; set; } = "";
    public bool FirstStepDone { get; set; }
    public int Clan { get; set; }
    public string Avatar { get; set; } = "homme";
    public int Lux { get; set; }
    public int Level { get; set; } = 1;
    public int Experience { get; set; }
    public int ExperienceNeeded { get; set; } = 500;
    public string? TournamentId { get; set; }
    public int CurrentBoss { get; set; } = 1;
    public List<int>? Quests { get; set; }
    public List<SeedOwnedTrophy> Trophies { get; set; } = new();
    public List<SeedCard>? Collection { get; set; }
    public List<SeedDeck> Decks { get; set; } = new();
}

internal sealed class SeedStory
{
    public string Title { get; set; } = "";
    public string Date { get; set; } = "";
    public string Content { get; set; } = "";
    public string Picture { get; set; } = "";
    public bool Big { get; set; }
}

internal sealed class SeedBoss
{
    public int Id { get; set; }
    public List<SeedCard> Cards { get; set; } = new();
}

#endregion

#region Live state

internal sealed class Card
{
    public int Id;
    public int WokyId;
    public int BonusId;
}

internal sealed class DeckSlot
{
    public int CardId;
    public int X;
    public int Y;
}

internal sealed class DeckState
{
    public int Id;
    public string Name = "";
    public List<DeckSlot> Slots = new();
}

internal sealed class OwnedTrophy
{
    public int Id;
    public string Date = "";
}

internal sealed class User
{
    public int Id;
    public string Pseudo = "";
    public string Password = "";
    public string Mail = "";
    public string Firstname = "";
    public string Lastname = "";
    public string Birthdate = "";
    public bool FirstStepDone;
    public int Clan;
    public string Avatar = "homme";
    public int Lux;
    public int Level = 1;
    public int Experience;
    public int ExperienceNeeded = 500;
    public string TournamentId = "";
    public int CurrentBoss = 1;
    public List<int> Quests = new();
    public int RerollLeft;
    public int NbFamilyDone;
    public int NbBonusDone;
    public int NbWokyDone;
    public List<OwnedTrophy> Trophies = new();
    public int NewTrophies;
    public List<Card> Collection = new();
    public List<DeckState> Decks = new();
}

/// <summary>
/// Everything one server instance knows. Handlers lock on this object while they read or change it.
/// </summary>
internal sealed class ServerState
{
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

    public Seed Seed { get; }
    public List<User> Users { get; } = new();
    public Dictionary<string, (int UserId, DateTime Expires)> AccessTokens { get; } = new();
    public Dictionary<string, int> RefreshTokens { get; } = new();
    /// <summary>Scan keys already redeemed, with the user who redeemed them.</summary>
    public Dictionary<string, int> ClaimedScanKeys { get; } = new();

    private int nextCardId;
    private int nextDeckId;
    private int nextUserId;

    public ServerState(Seed seed)
    {
        Seed = seed;
        nextCardId = 1000;
        nextDeckId = 1;
        nextUserId = 1;

        foreach (var su in seed.Users)
        {
            var u = new User
            {
                Id = su.Id,
                Pseudo = su.Pseudo,
                Password = su.Password,
                Mail = su.Mail,
                Firstname = su.Firstname,
                Lastname = su.Lastname,
                Birthdate = su.Birthdate,
                FirstStepDone = su.FirstStepDone,
                Clan = su.Clan,
                Avatar = string.IsNullOrEmpty(su.Avatar) ? "homme" : su.Avatar,
                Lux = su.Lux,
                Level = su.Level,
                Experience = su.Experience,
                ExperienceNeeded = su.ExperienceNeeded,
                TournamentId = su.TournamentId ?? "T-" + su.Id.ToString("D4", CultureInfo.InvariantCulture),
                CurrentBoss = su.CurrentBoss,
                RerollLeft = seed.RerollsPerUser,
                Trophies = su.Trophies.Select(t => new OwnedTrophy { Id = t.Id, Date = t.Date }).ToList(),
            };
            u.Quests = su.Quests != null ? new List<int>(su.Quests) : DefaultQuests();
            if (su.Collection != null)
            {
                u.Collection = su.Collection.Select(c => new Card { Id = c.Id, WokyId = c.WokyId, BonusId = c.BonusId }).ToList();
            }
            else
            {
                GiveStarterCards(u);
            }
            foreach (var sd in su.Decks)
            {
                var deck = new DeckState { Id = sd.Id, Name = sd.Nom };
                for (int k = 0; k < sd.Cartes.Count; k++)
                    deck.Slots.Add(new DeckSlot { CardId = sd.Cartes[k], X = k / 4, Y = k % 4 });
                u.Decks.Add(deck);
                nextDeckId = Math.Max(nextDeckId, sd.Id + 1);
            }
            Users.Add(u);
            nextUserId = Math.Max(nextUserId, su.Id + 1);
            foreach (var c in u.Collection)
                nextCardId = Math.Max(nextCardId, c.Id + 1);
        }
    }

    public int NewCardId() => nextCardId++;
    public int NewDeckId() => nextDeckId++;

    public static string Now() => DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);

    /// <summary>First quest of each kind in the pool: woky, bonus, famille.</summary>
    public List<int> DefaultQuests()
    {
        var res = new List<int>();
        foreach (var kind in new[] { "woky", "bonus", "famille" })
        {
            var q = Seed.QuestPool.FirstOrDefault(p => p.Cible == kind);
            if (q != null) res.Add(q.Id);
        }
        return res;
    }

    public void GiveStarterCards(User u)
    {
        foreach (var c in Seed.StarterCards)
            u.Collection.Add(new Card { Id = NewCardId(), WokyId = c.WokyId, BonusId = c.BonusId });
    }

    public User? FindByLogin(string login) =>
        Users.FirstOrDefault(u => string.Equals(u.Pseudo, login, StringComparison.OrdinalIgnoreCase)
                                  || string.Equals(u.Mail, login, StringComparison.OrdinalIgnoreCase));

    public User CreateUser(string pseudo, string password, string mail, string firstname, string lastname, string birthdate)
    {
        var u = new User
        {
            Id = nextUserId++,
            Pseudo = pseudo,
            Password = password,
            Mail = mail,
            Firstname = firstname,
            Lastname = lastname,
            Birthdate = birthdate,
            FirstStepDone = false,
            Clan = 0,
            Avatar = "homme",
            RerollLeft = Seed.RerollsPerUser,
        };
        u.TournamentId = "T-" + u.Id.ToString("D4", CultureInfo.InvariantCulture);
        u.Quests = DefaultQuests();
        GiveStarterCards(u);
        Users.Add(u);
        return u;
    }

    /// <summary>Issues a new access/refresh token pair for the user.</summary>
    public (string Access, string Refresh) IssueTokens(User u)
    {
        var access = Guid.NewGuid().ToString("N");
        var refresh = Guid.NewGuid().ToString("N");
        AccessTokens[access] = (u.Id, DateTime.UtcNow.AddSeconds(Seed.TokenLifetimeSeconds));
        RefreshTokens[refresh] = u.Id;
        return (access, refresh);
    }

    public User? UserByAccessToken(string token)
    {
        if (!AccessTokens.TryGetValue(token, out var entry)) return null;
        if (entry.Expires < DateTime.UtcNow)
        {
            AccessTokens.Remove(token);
            return null;
        }
        return Users.FirstOrDefault(u => u.Id == entry.UserId);
    }

    public User? UserById(int id) => Users.FirstOrDefault(u => u.Id == id);

    /// <summary>Players shown on the boards: those that picked a clan (1..3), by lux then id.</summary>
    public List<User> Ranking(int? clan = null) =>
        Users.Where(u => u.Clan >= 1 && u.Clan <= 3 && (clan == null || u.Clan == clan))
             .OrderByDescending(u => u.Lux).ThenBy(u => u.Id).ToList();

    /// <summary>1-based global rank; a player without a clan comes after every ranked one.</summary>
    public int GlobalRank(User u)
    {
        var ranking = Ranking();
        var i = ranking.IndexOf(u);
        return i >= 0 ? i + 1 : ranking.Count + 1;
    }

    /// <summary>Gives the trophy of this trigger once; returns it when newly given.</summary>
    public (SeedTrophy Trophy, OwnedTrophy Owned)? Award(User u, string trigger)
    {
        var t = Seed.Trophies.FirstOrDefault(x => x.Trigger == trigger);
        if (t == null || u.Trophies.Any(o => o.Id == t.Id)) return null;
        var owned = new OwnedTrophy { Id = t.Id, Date = Now() };
        u.Trophies.Add(owned);
        u.NewTrophies++;
        return (t, owned);
    }

    public void AddLux(User u, int lux)
    {
        u.Lux += lux;
        u.Experience += lux;
        while (u.ExperienceNeeded > 0 && u.Experience >= u.ExperienceNeeded)
        {
            u.Experience -= u.ExperienceNeeded;
            u.Level++;
        }
    }

    /// <summary>
    /// Next quest of the pool after the given one (cycling) that the user does not already hold.
    /// </summary>
    public SeedQuest? NextQuest(User u, int afterQuestId)
    {
        var pool = Seed.QuestPool;
        if (pool.Count == 0) return null;
        int start = pool.FindIndex(q => q.Id == afterQuestId);
        for (int i = 1; i <= pool.Count; i++)
        {
            var q = pool[((start < 0 ? -1 : start) + i + pool.Count) % pool.Count];
            if (q.Id != afterQuestId && !u.Quests.Contains(q.Id)) return q;
        }
        return null;
    }

    public SeedQuest? Quest(int id) => Seed.QuestPool.FirstOrDefault(q => q.Id == id);
}

#endregion
