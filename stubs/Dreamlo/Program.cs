// Small working replacement for the dreamlo leaderboard web service: one board, kept in memory.
// The game reaches it through the http_proxy setting; Kestrel takes proxy-form request lines.
using System.Collections.Concurrent;

WebApplication app = WebApplication.Create (args);
var board = new ConcurrentDictionary<string, int> ();

app.MapGet ("/lb/{code}/add/{name}/{score:int}", (string name, int score) => {
	board [name] = score;
	return "OK";
});
app.MapGet ("/lb/{code}/delete/{name}", (string name) => {
	board.TryRemove (name, out _);
	return "OK";
});
app.MapGet ("/lb/{code}/pipe/", () => string.Concat (board.OrderByDescending (p => p.Value).Select (p => p.Key + "|" + p.Value + "\n")));

app.Run ();
