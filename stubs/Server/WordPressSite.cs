// Stand-in for the company's WordPress site (REST routes under /wp-json/): users, posts, reports, events, devices, symbols and sales tracker from data/, state in memory.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace PriraZo.Server
{
    public static class WordPressSite
    {
        /// <summary>
        /// Users, login tokens, reset codes and device lists live only in memory. The JSON files
        /// under data/ are read once here and never written back, so every change made through
        /// these routes is lost when the process stops, unlike a WordPress site, which keeps them
        /// in its database.
        /// </summary>
        public static void Map(WebApplication app, string dataDir)
        {
            JsonNode Load(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, name)));
            var users = Load("users.json").AsArray().Select(u => u.AsObject()).ToList();
            var site = Load("posts.json");
            var events = Load("events.json").AsArray();
            var symbols = Load("symbols.json").AsArray();
            var sales = Load("salestracker.json").AsArray();
            var tokens = new Dictionary<string, JsonObject>();
            var resetCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var gate = new object();
            var started = DateTime.Now;
            var wp = app.MapGroup("/wp-json");

            string Str(JsonNode n) => n is JsonValue v && v.TryGetValue(out string s) ? s : n?.ToJsonString();
            IResult Error(int status, string code, string message) =>
                Results.Json(new { code, message, data = new { status } }, statusCode: status);
            IResult NotLoggedIn() => Error(401, "rest_not_logged_in", "You are not currently logged in.");
            JsonObject Me(HttpContext c)
            {
                string auth = c.Request.Headers.Authorization.ToString();
                lock (gate)
                {
                    return auth.StartsWith("Bearer ") && tokens.TryGetValue(auth.Substring(7), out var u) ? u : null;
                }
            }
            async Task<Dictionary<string, string>> Body(HttpContext c)
            {
                if (c.Request.HasFormContentType)
                {
                    return (await c.Request.ReadFormAsync()).ToDictionary(f => f.Key, f => f.Value.ToString());
                }
                string text = await new StreamReader(c.Request.Body).ReadToEndAsync();
                var obj = text.Length > 0 ? JsonNode.Parse(text) as JsonObject : null;
                return obj?.ToDictionary(p => p.Key, p => Str(p.Value)) ?? new Dictionary<string, string>();
            }
            object UserJson(JsonObject u) => new
            {
                name = Str(u["name"]),
                first_name = Str(u["first_name"]),
                last_name = Str(u["last_name"]),
                email = Str(u["email"]),
                roles = u["roles"].DeepClone(),
                billing_phone = Str(u["billing_phone"])
            };

            wp.MapPost("/jwt-auth/v1/token", async (HttpContext c) =>
            {
                var form = await Body(c);
                form.TryGetValue("username", out var name);
                form.TryGetValue("password", out var password);
                lock (gate)
                {
                    var u = users.FirstOrDefault(x => string.Equals(Str(x["username"]), name, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(Str(x["email"]), name, StringComparison.OrdinalIgnoreCase));
                    if (u == null || password == null || Str(u["password"]) != password)
                    {
                        return Error(403, "[jwt_auth] incorrect_password", "The username or password you entered is incorrect.");
                    }
                    // The JWT authentication plugin issues a signed JWT that expires. This token
                    // is instead 24 random bytes in hex, with no signature or expiry, checked only
                    // by lookup in tokens, and valid until the process stops.
                    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
                    tokens[token] = u;
                    return Results.Json(new { token, user_email = Str(u["email"]), user_display_name = Str(u["name"]) });
                }
            });

            wp.MapGet("/wp/v2/users/me", (HttpContext c) => Me(c) is JsonObject u ? Results.Json(UserJson(u)) : NotLoggedIn());
            wp.MapPost("/wp/v2/users/me", async (HttpContext c) =>
            {
                var u = Me(c);
                if (u == null)
                {
                    return NotLoggedIn();
                }
                var form = await Body(c);
                lock (gate)
                {
                    foreach (string key in new[] { "first_name", "last_name", "email", "name", "billing_phone", "password" })
                    {
                        if (form.TryGetValue(key, out var value))
                        {
                            u[key] = value;
                        }
                    }
                    return Results.Json(UserJson(u));
                }
            });

            // Posts and reports: newest first, filtered by category, paged, with featured media and terms under _embed.
            void MapPosts(string route, string key) => wp.MapGet(route, (HttpContext c) =>
            {
                var q = c.Request.Query;
                int page = q.ContainsKey("page") ? int.Parse(q["page"]) : 1, perPage = q.ContainsKey("per_page") ? int.Parse(q["per_page"]) : 10;
                var categories = q["categories"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                var found = site[key].AsArray().Where(p => categories.Count == 0 || categories.Contains((int)p["category"])).OrderBy(p => (double)p["hoursAgo"]).ToList();
                // WordPress rejects page or per_page below 1, or per_page above 100, with
                // rest_invalid_param. This stub answers those cases with
                // rest_post_invalid_page_number instead. It also sends no X-WP-Total or
                // X-WP-TotalPages headers, and a non-numeric page or per_page makes int.Parse
                // throw rather than giving a 400.
                if (page < 1 || perPage < 1 || perPage > 100 || (page > 1 && (page - 1) * perPage >= found.Count))
                {
                    return Error(400, "rest_post_invalid_page_number", "The page number requested is larger than the number of pages available.");
                }
                return Results.Json(found.Skip((page - 1) * perPage).Take(perPage).Select(p =>
                {
                    int category = (int)p["category"];
                    // A post here carries only date, title, content and categories, where
                    // WordPress also returns fields such as id, link and excerpt. The date is set
                    // back from the moment this server started, not stored.
                    var post = new Dictionary<string, object>
                    {
                        ["date"] = started.AddHours(-(double)p["hoursAgo"]).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture),
                        ["title"] = new { rendered = Str(p["title"]) },
                        ["content"] = new { rendered = Str(p["content"]) },
                        ["categories"] = new[] { category }
                    };
                    if (q.ContainsKey("_embed"))
                    {
                        post["_embedded"] = new Dictionary<string, object>
                        {
                            ["wp:featuredmedia"] = new[] { new { source_url = $"{c.Request.Scheme}://{c.Request.Host}/wp-content/uploads/{Str(p["media"])}" } },
                            ["wp:term"] = new[] { new[] { new { id = category, name = Str(site["categories"][category.ToString()]) } } }
                        };
                    }
                    return post;
                }));
            });
            MapPosts("/wp/v2/posts", "posts");
            MapPosts("/wp/v2/zenlaria-reports", "reports");

            // Events dated from today: latest are today or later, archive before today.
            IResult Events(HttpContext c, bool latest) => Results.Json(events.Select(e => (date: DateTime.Today.AddDays((int)e["daysFromNow"]), e))
                .Where(x => (x.date >= DateTime.Today) == latest)
                .Select(x => new
                {
                    title = Str(x.e["title"]),
                    url = $"{c.Request.Scheme}://{c.Request.Host}/" + Str(x.e["url"]),
                    startDay = x.date.Day,
                    startMonth = x.date.ToString("MMM", CultureInfo.InvariantCulture),
                    startYear = x.date.Year
                }));
            wp.MapGet("/event/v1/latest", (HttpContext c) => Events(c, true));
            wp.MapGet("/event/v1/archive", (HttpContext c) => Events(c, false));

            wp.MapPost("/anthem/v1/trackinglogin", (HttpContext c) => Me(c) == null ? NotLoggedIn() : Results.Json(new { success = true }));

            wp.MapPost("/anthem/v1/forgotpassword", async (HttpContext c) =>
            {
                (await Body(c)).TryGetValue("email", out var email);
                lock (gate)
                {
                    if (!users.Any(u => string.Equals(Str(u["email"]), email, StringComparison.OrdinalIgnoreCase)))
                    {
                        return Results.Json(new { success = false, message = "There is no account with that e-mail address." });
                    }
                    string code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                    resetCodes[email] = code;
                    // No e-mail is sent. The code only goes to the console, although the reply
                    // says it was mailed.
                    Console.WriteLine($"[mail] To: {email}\n[mail] Subject: Password reset code\n[mail] Your password reset code is {code}.");
                    return Results.Json(new { success = true, message = "A password reset code has been sent to your e-mail address." });
                }
            });
            wp.MapPost("/anthem/v1/forgotpassword/reset", async (HttpContext c) =>
            {
                var form = await Body(c);
                form.TryGetValue("email", out var email);
                form.TryGetValue("code", out var code);
                form.TryGetValue("password", out var password);
                lock (gate)
                {
                    if (email == null || !resetCodes.TryGetValue(email, out var expected) || expected != code)
                    {
                        return Results.Json(new { success = false, message = "The reset code is not valid." });
                    }
                    if (string.IsNullOrEmpty(password))
                    {
                        return Results.Json(new { success = false, message = "Please enter a new password." });
                    }
                    resetCodes.Remove(email);
                    users.First(u => string.Equals(Str(u["email"]), email, StringComparison.OrdinalIgnoreCase))["password"] = password;
                    return Results.Json(new { success = true, message = "Your password has been reset." });
                }
            });

            // The next listed contracts of each root; a month's contract counts until the 14th of that month.
            wp.MapPost("/anthem-commodity/v1/symbols/get", (HttpContext c) =>
            {
                if (Me(c) == null)
                {
                    return NotLoggedIn();
                }
                var contracts = new List<object>();
                var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(DateTime.Today.Day > 14 ? 1 : 0);
                foreach (var s in symbols)
                {
                    string listed = Str(s["months"]);
                    for (int i = 0, found = 0; found < (int)s["count"]; i++)
                    {
                        var m = month.AddMonths(i);
                        string code = "FGHJKMNQUVXZ"[m.Month - 1].ToString();
                        if (listed.Contains(code))
                        {
                            contracts.Add(new { Symbol = Str(s["root"]), Month = code, Year = (m.Year % 100).ToString("00") });
                            found++;
                        }
                    }
                }
                return Results.Json(new { contracts });
            });

            // Devices per user: token -> name, two at most.
            wp.MapGet("/anthem/v1/devices", (HttpContext c) =>
            {
                var u = Me(c);
                lock (gate)
                {
                    return u == null ? NotLoggedIn() : Results.Json(u["devices"].DeepClone());
                }
            });
            wp.MapPost("/anthem/v1/devices/register", async (HttpContext c) =>
            {
                var u = Me(c);
                var form = await Body(c);
                lock (gate)
                {
                    if (u == null)
                    {
                        return NotLoggedIn();
                    }
                    var devices = u["devices"].AsObject();
                    bool ok = form.TryGetValue("dev_token", out var token) && !string.IsNullOrEmpty(token) && (devices.ContainsKey(token) || devices.Count < 2);
                    if (ok)
                    {
                        devices[token] = form.GetValueOrDefault("dev_name") ?? token;
                    }
                    return Results.Json(new { success = ok });
                }
            });
            wp.MapPost("/anthem/v1/devices/unregister", async (HttpContext c) =>
            {
                var u = Me(c);
                var form = await Body(c);
                lock (gate)
                {
                    return u == null ? NotLoggedIn()
                        : Results.Json(new { success = form.TryGetValue("dev_token", out var token) && token != null && u["devices"].AsObject().Remove(token) });
                }
            });

            // Sales tracker: the user's products, and a product's tables with their totals.
            IEnumerable<JsonNode> Products(JsonObject u) => sales.Where(p => Str(p["user"]) == Str(u["username"]));
            wp.MapGet("/anthem/v1/salestracker", (HttpContext c) => Me(c) is JsonObject u
                ? Results.Json(new { products = Products(u).Select(p => new { id = (int)p["id"], name = Str(p["name"]) }) })
                : NotLoggedIn());
            wp.MapGet("/anthem/v1/salestracker/{id:int}", (HttpContext c, int id) =>
            {
                var u = Me(c);
                if (u == null)
                {
                    return NotLoggedIn();
                }
                var product = Products(u).FirstOrDefault(p => (int)p["id"] == id);
                if (product == null)
                {
                    return Error(404, "rest_not_found", "No such product.");
                }
                return Results.Json(new
                {
                    details = product["details"].AsArray().Select(d =>
                    {
                        var values = d["values"].AsArray();
                        double sold = values.Sum(v => (double)v["sold"]);
                        double avg = sold == 0 ? 0 : values.Sum(v => (double)v["sold"] * (double)v["price"]) / sold;
                        return new { title = Str(d["title"]), values = values.DeepClone(), summary = new[] { new { sold, avg = Math.Round(avg, 2) } } };
                    })
                });
            });
        }
    }
}
