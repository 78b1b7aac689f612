// Stand-in for the game's REST server (in-memory, loopback only): an ASP.NET Core minimal API that
// answers the calls the client's services make (token endpoint, /v1/... API, story pictures).
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace StandIn.Server;

/// <summary>
/// Starts the stand-in server in-process. Each started instance keeps its own state, seeded from
/// the seed file.
/// </summary>
public static class GameServer
{
    /// <summary>Names come out exactly as written (no camel-casing), as the client's fields read them.</summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        PropertyNamingPolicy = null,
        DictionaryKeyPolicy = null,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    /// <summary>
    /// Builds the server bound to http://127.0.0.1:{port} (0 picks a free port), starts it without
    /// blocking and returns it. Stop it with StopAsync / DisposeAsync.
    /// </summary>
    public static WebApplication Start(int port, string? seedPath = null)
    {
        var state = new ServerState(Seed.Load(seedPath));

        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
        {
            Args = Array.Empty<string>(),
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Logging.ClearProviders();
        builder.Logging.AddConsole();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
        builder.Services.AddSingleton(state);

        var app = builder.Build();
        app.UseStatusCodePages(async ctx =>
        {
            var res = ctx.HttpContext.Response;
            var error = res.StatusCode switch
            {
                404 => "not_found",
                405 => "method_not_allowed",
                _ => "http_" + res.StatusCode.ToString(CultureInfo.InvariantCulture),
            };
            res.ContentType = "application/json; charset=utf-8";
            await res.WriteAsync(JsonSerializer.Serialize(
                new { error, error_description = "No answer for " + ctx.HttpContext.Request.Method + " " + ctx.HttpContext.Request.Path },
                JsonOptions));
        });

        MapRoutes(app, state);

        Task.Run(() => app.StartAsync()).GetAwaiter().GetResult();
        return app;
    }

    /// <summary>The port the started server listens on (the real one when started with port 0).</summary>
    public static int Port(WebApplication app) => BaseUri(app).Port;

    /// <summary>Base address of the started server, e.g. http://127.0.0.1:5080/.</summary>
    public static Uri BaseUri(WebApplication app)
    {
        var addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()?.Addresses;
        var address = addresses?.FirstOrDefault() ?? throw new InvalidOperationException("server not started");
        var uri = new Uri(address);
        return new Uri("http://127.0.0.1:" + uri.Port.ToString(CultureInfo.InvariantCulture) + "/");
    }

    #region helpers

    private static IResult Json(object body, int status = 200) =>
        Results.Json(body, JsonOptions, "application/json; charset=utf-8", status);

    private static IResult Error(int status, string error, string description) =>
        Json(new { error, error_description = description }, status);

    private static IResult Unauthorized(string description) =>
        Error(401, "invalid_token", description);

    /// <summary>The user of the bearer token, or the 401 answer to give.</summary>
    private static User? Authenticate(HttpContext ctx, ServerState state, out IResult? failure)
    {
        failure = null;
        string header = ctx.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            ctx.Response.Headers.WWWAuthenticate = "Bearer";
            failure = Unauthorized("A bearer token is required.");
            return null;
        }
        var token = header.Substring("Bearer ".Length).Trim();
        var user = state.UserByAccessToken(token);
        if (user == null)
        {
            ctx.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
            failure = Unauthorized("The access token is unknown or expired.");
        }
        return user;
    }

    /// <summary>Parses the body as a JSON object; null when it is missing or not an object.</summary>
    private static async Task<JsonObject?> ReadJson(HttpRequest request)
    {
        try
        {
            using var reader = new StreamReader(request.Body, Encoding.UTF8);
            var text = await reader.ReadToEndAsync();
            if (string.IsNullOrWhiteSpace(text)) return null;
            return JsonNode.Parse(text) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static IResult BadBody() => Error(400, "invalid_request", "The body must be a JSON object.");

    private static string? Str(JsonNode? n)
    {
        if (n is not JsonValue v) return null;
        if (v.TryGetValue<string>(out var s)) return s;
        return v.ToJsonString();
    }

    private static int? Int(JsonNode? n)
    {
        if (n is not JsonValue v) return null;
        if (v.TryGetValue<int>(out var i)) return i;
        if (v.TryGetValue<long>(out var l) && l >= int.MinValue && l <= int.MaxValue) return (int)l;
        if (v.TryGetValue<double>(out var d) && d == Math.Floor(d) && Math.Abs(d) <= int.MaxValue) return (int)d;
        if (v.TryGetValue<string>(out var s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var p)) return p;
        return null;
    }

    private static bool? Bool(JsonNode? n)
    {
        if (n is not JsonValue v) return null;
        if (v.TryGetValue<bool>(out var b)) return b;
        if (v.TryGetValue<int>(out var i)) return i != 0;
        if (v.TryGetValue<string>(out var s))
        {
            if (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
            if (s == "0" || s.Equals("false", StringComparison.OrdinalIgnoreCase)) return false;
        }
        return null;
    }

    private static object TrophyJson(SeedTrophy t, OwnedTrophy owned) => new
    {
        Utilisateurstrophee_trophee_id = t.Id,
        UtilisateursTropheeTitre = t.Title,
        UtilisateursTropheeMessage = t.Message,
        UtilisateursTropheePoints = t.Points.ToString(CultureInfo.InvariantCulture),
        Utilisateurstrophee_obtention = owned.Date,
    };

    private static object QuestJson(SeedQuest q) => new
    {
        Id = q.Id.ToString(CultureInfo.InvariantCulture),
        Defi_descriptif = q.Description,
        Defi_lux = q.Lux.ToString(CultureInfo.InvariantCulture),
        Defi_type = q.Type,
        Defi_cible = q.Cible,
        Defi_cible_id = q.CibleId.ToString(CultureInfo.InvariantCulture),
    };

    private static object CardJson(Card c) => new
    {
        Id = c.Id,
        Carte_woky_id = c.WokyId,
        Carte_bonus_id = c.BonusId,
        Carte_demo = false,
    };

    private static object PublicProfileJson(User u, int rank) => new
    {
        Id = u.Id,
        Utilisateur_pseudo = u.Pseudo,
        Rank = rank,
        Utilisateur_guide_id = u.Clan,
        Utilisateur_lux = u.Lux,
    };

    /// <summary>
    /// Top 10 of the ranking plus the players around "me". previous/next are never null (the
    /// client reads them unchecked): at either end of the board they are an empty object, a
    /// neighbour with no pseudo, which the client treats as absent.
    /// </summary>
    private static object LeaderboardJson(List<User> ranking, User me)
    {
        var top = ranking.Take(10).Select((u, i) => PublicProfileJson(u, i + 1)).ToList();
        int index = ranking.IndexOf(me);
        object meJson, previous, next = new { };
        if (index < 0)
        {
            meJson = PublicProfileJson(me, ranking.Count + 1);
            previous = ranking.Count > 0 ? PublicProfileJson(ranking[^1], ranking.Count) : new { };
        }
        else
        {
            meJson = PublicProfileJson(me, index + 1);
            previous = index > 0 ? PublicProfileJson(ranking[index - 1], index) : new { };
            if (index + 1 < ranking.Count) next = PublicProfileJson(ranking[index + 1], index + 2);
        }
        return new { top, aroundMe = new { previous, me = meJson, next } };
    }

    private static object DeckJson(User u, DeckState d) => new
    {
        id = d.Id,
        nom = d.Name,
        cartes = d.Slots.Select(s =>
        {
            var c = u.Collection.FirstOrDefault(x => x.Id == s.CardId);
            return new
            {
                id = s.CardId,
                Carte_woky_id = c?.WokyId ?? 0,
                Carte_bonus_id = c?.BonusId ?? 0,
                positionX = s.X,
                positionY = s.Y,
                Carte_demo = false,
            };
        }).ToList(),
    };

    /// <summary>
    /// Checks a deck body {nom, cartes:[{id, positionX, positionY}] x12}: a name, 12 distinct cards
    /// of the user's collection on the 12 distinct cells of the 3x4 grid.
    /// </summary>
    private static IResult? ParseDeck(JsonObject body, User u, out string name, out List<DeckSlot> slots)
    {
        name = (Str(body["nom"]) ?? "").Trim();
        slots = new List<DeckSlot>();
        if (name.Length == 0) return Error(400, "invalid_request", "The deck needs a name (nom).");
        if (body["cartes"] is not JsonArray cartes || cartes.Count != 12)
            return Error(400, "invalid_request", "A deck holds exactly 12 cards (cartes).");
        var cells = new HashSet<(int, int)>();
        var ids = new HashSet<int>();
        foreach (var item in cartes)
        {
            if (item is not JsonObject o) return Error(400, "invalid_request", "Each card is an object {id, positionX, positionY}.");
            int? id = Int(o["id"]), x = Int(o["positionX"]), y = Int(o["positionY"]);
            if (id == null || x == null || y == null)
                return Error(400, "invalid_request", "Each card needs id, positionX and positionY.");
            if (x < 0 || x > 2 || y < 0 || y > 3)
                return Error(400, "invalid_request", "positionX is 0..2 and positionY is 0..3.");
            if (!cells.Add((x.Value, y.Value)))
                return Error(400, "invalid_request", "Two cards share one cell.");
            if (!ids.Add(id.Value))
                return Error(400, "invalid_request", "A card appears twice in the deck.");
            if (u.Collection.All(c => c.Id != id.Value))
                return Error(400, "invalid_card", "Card " + id.Value + " is not in the collection.");
            slots.Add(new DeckSlot { CardId = id.Value, X = x.Value, Y = y.Value });
        }
        slots = slots.OrderBy(s => s.X).ThenBy(s => s.Y).ToList();
        return null;
    }

    #endregion

    private static void MapRoutes(WebApplication app, ServerState state)
    {
        var seed = state.Seed;

        // ---- token endpoint (form fields, Basic appId:appPassword) ----
        app.MapPost("/token.php", async (HttpContext ctx) =>
        {
            string header = ctx.Request.Headers.Authorization.ToString();
            bool clientOk = false;
            if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    var decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                    clientOk = decoded == seed.App.AppId + ":" + seed.App.AppPassword;
                }
                catch (FormatException) { }
            }
            if (!clientOk)
            {
                // The challenge lets HTTP clients that only send credentials when asked retry.
                ctx.Response.Headers.WWWAuthenticate = "Basic realm=\"game\"";
                return Error(401, "invalid_client", "Client credentials are missing or wrong.");
            }
            if (!ctx.Request.HasFormContentType) return Error(400, "invalid_request", "The token request is a form post.");

            var form = await ctx.Request.ReadFormAsync();
            string grant = form["grant_type"].ToString();
            lock (state)
            {
                User? user;
                if (grant == "password")
                {
                    user = state.FindByLogin(form["username"].ToString());
                    if (user == null || user.Password != form["password"].ToString())
                        return Error(400, "invalid_grant", "Invalid username and password combination");
                }
                else if (grant == "refresh_token")
                {
                    var refresh = form["refresh_token"].ToString();
                    if (!state.RefreshTokens.TryGetValue(refresh, out var userId) || (user = state.UserById(userId)) == null)
                        return Error(400, "invalid_grant", "Invalid refresh token");
                    state.RefreshTokens.Remove(refresh);
                }
                else
                {
                    return Error(400, "unsupported_grant_type", "Grant type \"" + grant + "\" not supported");
                }
                var (access, newRefresh) = state.IssueTokens(user);
                return Json(new
                {
                    access_token = access,
                    expires_in = seed.TokenLifetimeSeconds,
                    token_type = "Bearer",
                    scope = "basic",
                    refresh_token = newRefresh,
                });
            }
        });

        // ---- profile ----
        app.MapGet("/v1/profile", (HttpContext ctx) =>
        {
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                var trophies = u.Trophies
                    .Select(o => (t: seed.Trophies.FirstOrDefault(t => t.Id == o.Id), o))
                    .Where(p => p.t != null)
                    .Select(p => TrophyJson(p.t!, p.o))
                    .ToList();
                int newTrophy = u.NewTrophies;
                // Reported once: the next profile read counts only trophies earned after this one.
                u.NewTrophies = 0;
                return Json(new
                {
                    user = u.Pseudo,
                    Utilisateur_lux = u.Lux.ToString(CultureInfo.InvariantCulture),
                    Utilisateur_pseudo = u.Pseudo,
                    Rank = state.GlobalRank(u),
                    avatar = new { Avatar_sexe = u.Avatar },
                    level = u.Level.ToString(CultureInfo.InvariantCulture),
                    experience = u.Experience.ToString(CultureInfo.InvariantCulture),
                    experience_needed = u.ExperienceNeeded.ToString(CultureInfo.InvariantCulture),
                    Utilisateur_guide_id = u.Clan.ToString(CultureInfo.InvariantCulture),
                    pctAvancee = seed.StoryProgression,
                    IDtournoi = u.TournamentId,
                    trophy = trophies,
                    newTrophy,
                });
            }
        });

        // ---- collection and decks ----
        app.MapGet("/v1/collections", (HttpContext ctx) =>
        {
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                return Json(new { collection = u.Collection.Select(CardJson).ToList() });
            }
        });

        app.MapGet("/v1/decks", (HttpContext ctx) =>
        {
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                return Json(new { decks = u.Decks.Select(d => DeckJson(u, d)).ToList() });
            }
        });

        app.MapPut("/v1/decks", async (HttpContext ctx) =>
        {
            var body = await ReadJson(ctx.Request);
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                if (body == null) return BadBody();
                var invalid = ParseDeck(body, u, out var name, out var slots);
                if (invalid != null) return invalid;
                if (u.Decks.Any(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)))
                    return Error(409, "deck_name_taken", "A deck named \"" + name + "\" already exists.");
                var deck = new DeckState { Id = state.NewDeckId(), Name = name, Slots = slots };
                u.Decks.Add(deck);
                return Json(new { message = "Deck created", id = deck.Id });
            }
        });

        app.MapMethods("/v1/decks/{id}", new[] { "PATCH" }, async (HttpContext ctx, string id) =>
        {
            var body = await ReadJson(ctx.Request);
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                var deck = int.TryParse(id, out var deckId) ? u.Decks.FirstOrDefault(d => d.Id == deckId) : null;
                if (deck == null) return Error(404, "deck_not_found", "No deck " + id + " for this player.");
                if (body == null) return BadBody();
                var invalid = ParseDeck(body, u, out var name, out var slots);
                if (invalid != null) return invalid;
                if (u.Decks.Any(d => d != deck && string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)))
                    return Error(409, "deck_name_taken", "A deck named \"" + name + "\" already exists.");
                deck.Name = name;
                deck.Slots = slots;
                return Json(new { message = "Deck updated", id = deck.Id });
            }
        });

        app.MapDelete("/v1/decks/{id}", (HttpContext ctx, string id) =>
        {
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                var deck = int.TryParse(id, out var deckId) ? u.Decks.FirstOrDefault(d => d.Id == deckId) : null;
                if (deck == null) return Error(404, "deck_not_found", "No deck " + id + " for this player.");
                u.Decks.Remove(deck);
                return Json(new { message = "Deck deleted", id = deck.Id });
            }
        });

        // ---- scans ----
        app.MapPost("/v1/scans", async (HttpContext ctx) =>
        {
            var body = await ReadJson(ctx.Request);
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                if (body == null) return BadBody();
                var key = (Str(body["scan_key"]) ?? "").Trim().TrimEnd('/');
                if (key.Length == 0) return Error(400, "invalid_request", "scan_key is required.");
                if (!seed.ScanKeys.TryGetValue(key, out var scanned))
                    return Error(404, "unknown_scan_key", "Cette carte n'est pas reconnue.");

                var cardRef = new { Id = 0, Carte_woky_id = scanned.WokyId, Carte_bonus_id = scanned.BonusId, Carte_demo = false };
                if (state.ClaimedScanKeys.ContainsKey(key))
                {
                    // The card is read but gives nothing: the client shows the card with this text.
                    return Json(new
                    {
                        is_quest = false,
                        lux = 0,
                        quest = new List<string>(),
                        card = cardRef,
                        error_description = "Cette carte a déjà été scannée.",
                        trophy = new List<object>(),
                    });
                }

                state.ClaimedScanKeys[key] = u.Id;
                var card = new Card { Id = state.NewCardId(), WokyId = scanned.WokyId, BonusId = scanned.BonusId };
                u.Collection.Add(card);

                int lux = seed.ScanLux;
                var questTexts = new List<string>();
                var trophies = new List<object>();
                foreach (var questId in u.Quests.ToList())
                {
                    var q = state.Quest(questId);
                    if (q == null) continue;
                    bool done = q.Cible switch
                    {
                        "woky" => q.CibleId == scanned.WokyId,
                        "bonus" => q.CibleId == scanned.BonusId,
                        "famille" => q.CibleId == scanned.Clan,
                        _ => false,
                    };
                    if (!done) continue;
                    lux += q.Lux;
                    questTexts.Add(q.Description);
                    if (q.Cible == "woky") u.NbWokyDone++;
                    else if (q.Cible == "bonus") u.NbBonusDone++;
                    else u.NbFamilyDone++;
                    var replacement = state.NextQuest(u, q.Id);
                    int at = u.Quests.IndexOf(questId);
                    if (replacement != null) u.Quests[at] = replacement.Id;
                    else u.Quests.RemoveAt(at);
                }
                state.AddLux(u, lux);

                var first = state.Award(u, "first_scan");
                if (first != null) trophies.Add(TrophyJson(first.Value.Trophy, first.Value.Owned));
                if (questTexts.Count > 0)
                {
                    var quest = state.Award(u, "first_quest");
                    if (quest != null) trophies.Add(TrophyJson(quest.Value.Trophy, quest.Value.Owned));
                }

                return Json(new
                {
                    is_quest = questTexts.Count > 0,
                    lux,
                    quest = questTexts,
                    card = CardJson(card),
                    error_description = "",
                    trophy = trophies,
                });
            }
        });

        // ---- onboarding ----
        app.MapGet("/v1/first_step", (HttpContext ctx) =>
        {
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                return Json(new { done = u.FirstStepDone });
            }
        });

        app.MapMethods("/v1/first_step", new[] { "PATCH" }, async (HttpContext ctx) =>
        {
            var body = await ReadJson(ctx.Request);
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                if (body == null) return BadBody();
                bool? genre = Bool((body["avatar"] as JsonObject)?["genre"]);
                int? clan = Int(body["clan"]);
                if (genre == null) return Error(400, "invalid_request", "avatar.genre (bool) is required.");
                if (clan == null || clan < 1 || clan > 3) return Error(400, "invalid_clan", "clan must be 1, 2 or 3.");
                u.Avatar = genre.Value ? "homme" : "femme";
                u.Clan = clan.Value;
                u.FirstStepDone = true;
                state.Award(u, "welcome");
                return Json(new { success = true });
            }
        });

        // ---- stories and their pictures ----
        app.MapGet("/v1/stories", (HttpContext ctx) =>
        {
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                string root = ctx.Request.Scheme + "://" + ctx.Request.Host.Value + "/pictures/";
                var ordered = seed.Stories.OrderByDescending(s => s.Date, StringComparer.Ordinal).ToList();
                return Json(new
                {
                    bigActu = ordered.Where(s => s.Big).Select(s => new
                    {
                        actualite_titre = s.Title,
                        actualite_date_publication = s.Date,
                        actualite_contenu = s.Content,
                        imageUrlFirstOnApp = root + Uri.EscapeDataString(s.Picture),
                    }).ToList(),
                    actus = ordered.Where(s => !s.Big).Select(s => new
                    {
                        actualite_titre = s.Title,
                        actualite_date_publication = s.Date,
                        actualite_contenu = s.Content,
                        imageUrlOnApp = root + Uri.EscapeDataString(s.Picture),
                    }).ToList(),
                    pctAvancee = seed.StoryProgression,
                });
            }
        });

        app.MapGet("/pictures/{name}", (string name) =>
        {
            if (!seed.Stories.Any(s => s.Picture == name))
                return Error(404, "not_found", "No picture " + name + ".");
            return Results.Bytes(Png.Blank, "image/png");
        });

        // ---- leaderboards: /v1/leaderboard gives the boards, /v1/leaderboard/{text} searches ----
        app.MapGet("/v1/leaderboard/{**text}", (HttpContext ctx, string? text) =>
        {
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                var ranking = state.Ranking();
                bool isSearch = !string.IsNullOrEmpty(text) || (ctx.Request.Path.Value ?? "").EndsWith('/');
                if (isSearch)
                {
                    var needle = text ?? "";
                    var list = ranking
                        .Select((p, i) => (p, rank: i + 1))
                        .Where(x => x.p.Pseudo.Contains(needle, StringComparison.OrdinalIgnoreCase))
                        .Select(x => PublicProfileJson(x.p, x.rank))
                        .ToList();
                    return Json(new { list });
                }
                return Json(new Dictionary<string, object>
                {
                    ["global"] = LeaderboardJson(ranking, u),
                    ["clan"] = LeaderboardJson(state.Ranking(u.Clan), u),
                });
            }
        });

        // ---- bosses ----
        app.MapGet("/v1/boss_progress", (HttpContext ctx) =>
        {
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                return Json(new { utilisateur_current_boss = u.CurrentBoss.ToString(CultureInfo.InvariantCulture) });
            }
        });

        app.MapPut("/v1/boss_progress", async (HttpContext ctx) =>
        {
            var body = await ReadJson(ctx.Request);
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                if (body == null) return BadBody();
                int? bossId = Int(body["boss_id"]);
                if (bossId == null) return Error(400, "invalid_request", "boss_id is required.");
                if (seed.Bosses.All(b => b.Id != bossId))
                    return Error(404, "boss_not_found", "No boss " + bossId + ".");
                if (bossId > u.CurrentBoss)
                    return Error(403, "boss_locked", "Boss " + bossId + " is not reached yet.");
                // success is a string on the client side (REST_BossUpdateResult.success).
                if (bossId < u.CurrentBoss)
                    return Json(new { success = "true" });
                u.CurrentBoss = bossId.Value + 1;
                var award = state.Award(u, "boss_" + bossId.Value.ToString(CultureInfo.InvariantCulture));
                if (award == null) return Json(new { success = "true" });
                return Json(new { success = "true", trophy = TrophyJson(award.Value.Trophy, award.Value.Owned) });
            }
        });

        app.MapGet("/v1/boss_deck/{bossId}", (HttpContext ctx, string bossId) =>
        {
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                var boss = int.TryParse(bossId, out var id) ? seed.Bosses.FirstOrDefault(b => b.Id == id) : null;
                if (boss == null) return Error(404, "boss_not_found", "No boss " + bossId + ".");
                return Json(new
                {
                    cartes = boss.Cards.Select(c => new
                    {
                        bonusId = c.BonusId,
                        wokyId = c.WokyId,
                        positionX = c.PositionX,
                        positionY = c.PositionY,
                    }).ToList(),
                });
            }
        });

        // ---- quests ----
        app.MapGet("/v1/quests", (HttpContext ctx) =>
        {
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                return Json(new
                {
                    quests = u.Quests.Select(state.Quest).Where(q => q != null).Select(q => QuestJson(q!)).ToList(),
                    rerollLeft = u.RerollLeft,
                    nbFamilyDone = u.NbFamilyDone,
                    nbBonusDone = u.NbBonusDone,
                    nbWokyDone = u.NbWokyDone,
                });
            }
        });

        app.MapDelete("/v1/quests/{id}", (HttpContext ctx, string id) =>
        {
            lock (state)
            {
                var u = Authenticate(ctx, state, out var fail);
                if (u == null) return fail!;
                if (!int.TryParse(id, out var questId) || !u.Quests.Contains(questId))
                    return Error(404, "quest_not_found", "No quest " + id + " for this player.");
                if (u.RerollLeft <= 0)
                    return Error(403, "no_reroll_left", "No quest change left.");
                var replacement = state.NextQuest(u, questId);
                if (replacement == null)
                    return Error(409, "no_quest_available", "No other quest to give.");
                u.Quests[u.Quests.IndexOf(questId)] = replacement.Id;
                u.RerollLeft--;
                return Json(new { newQuest = QuestJson(replacement) });
            }
        });

        // ---- registration (no token needed) ----
        app.MapPost("/v1/pseudo_already_exist", async (HttpContext ctx) =>
        {
            var body = await ReadJson(ctx.Request);
            if (body == null) return BadBody();
            var pseudo = (Str(body["pseudo"]) ?? "").Trim();
            lock (state)
            {
                bool exists = state.Users.Any(x => string.Equals(x.Pseudo, pseudo, StringComparison.OrdinalIgnoreCase));
                return Json(new { alreadyexist = exists });
            }
        });

        app.MapPost("/v1/mail_already_exist", async (HttpContext ctx) =>
        {
            var body = await ReadJson(ctx.Request);
            if (body == null) return BadBody();
            var mail = (Str(body["mail"]) ?? "").Trim();
            lock (state)
            {
                bool exists = state.Users.Any(x => string.Equals(x.Mail, mail, StringComparison.OrdinalIgnoreCase));
                return Json(new { alreadyexist = exists });
            }
        });

        app.MapPost("/v1/suscribe", async (HttpContext ctx) =>
        {
            var body = await ReadJson(ctx.Request);
            if (body == null) return BadBody();
            string pseudo = (Str(body["pseudo"]) ?? "").Trim();
            string password = Str(body["password"]) ?? "";
            string mail = (Str(body["mail"]) ?? "").Trim();
            string firstname = (Str(body["firstname"]) ?? "").Trim();
            string lastname = (Str(body["lastname"]) ?? "").Trim();
            string birthdate = (Str(body["birthdate"]) ?? "").Trim();
            string parentalAuth = (Str(body["parental_auth"]) ?? "0").Trim();
            string mailParents = (Str(body["mail_parents"]) ?? "").Trim();

            IResult Refuse(int status, string error, string description) =>
                Json(new { success = false, error, error_description = description }, status);

            if (pseudo.Length == 0) return Refuse(400, "invalid_request", "Le pseudo est obligatoire.");
            if (password.Length == 0) return Refuse(400, "invalid_request", "Le mot de passe est obligatoire.");
            if (mail.Length == 0 || !mail.Contains('@')) return Refuse(400, "invalid_request", "L'adresse mail n'est pas valide.");
            if (!DateTime.TryParseExact(birthdate, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                return Refuse(400, "invalid_request", "La date de naissance doit être au format jj/mm/aaaa.");
            if (parentalAuth == "1" && !mailParents.Contains('@'))
                return Refuse(400, "invalid_request", "L'adresse mail des parents est obligatoire.");
            lock (state)
            {
                if (state.Users.Any(x => string.Equals(x.Pseudo, pseudo, StringComparison.OrdinalIgnoreCase)))
                    return Refuse(409, "pseudo_already_exist", "Ce pseudo est déjà utilisé.");
                if (state.Users.Any(x => string.Equals(x.Mail, mail, StringComparison.OrdinalIgnoreCase)))
                    return Refuse(409, "mail_already_exist", "Cette adresse mail est déjà utilisée.");
                state.CreateUser(pseudo, password, mail, firstname, lastname, birthdate);
                return Json(new { success = true, error_description = "" });
            }
        });
    }
}
