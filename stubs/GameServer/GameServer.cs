// Stand-in for the game's server: answers the game's API calls on localhost from the players file
// it is given, and keeps what the calls send in that store (in memory).
// Usage: GameServer PORT PLAYERS_JSON
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class GameServer
{
	public JsonObject m_Store;
	private HttpListener m_Listener = new HttpListener();

	public static void Main(string[] args)
	{
		new GameServer(int.Parse(args[0]), args[1]);
		System.Console.WriteLine("game server on http://localhost:" + args[0] + "/");
		Thread.Sleep(Timeout.Infinite);
	}

	public GameServer(int port, string playersFile)
	{
		m_Store = JsonNode.Parse(File.ReadAllText(playersFile)).AsObject();
		m_Listener.Prefixes.Add("http://localhost:" + port + "/");
		m_Listener.Start();
		new Thread(() => { while (true) Answer(m_Listener.GetContext()); }) { IsBackground = true }.Start();
	}

	private void Answer(HttpListenerContext context)
	{
		JsonObject request = JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()).AsObject();
		JsonObject answer;
		lock (m_Store) answer = Api(context.Request.Url.Segments.Last(), request);
		byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
		context.Response.ContentType = "application/json";
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	private JsonObject Api(string type, JsonObject request)
	{
		JsonObject player = m_Store["players"][(string)request["uuid"] ?? ""] as JsonObject;
		JsonObject answer = new JsonObject { ["error_code"] = player == null ? 1 : 0 };
		if (player == null) return answer;
		switch (type)
		{
			case "init_game":
				JsonObject status = new JsonObject { ["player_status"] = player["player_status"].DeepClone(), ["progress_status"] = player["progress_status"].DeepClone() };
				answer["files"] = new JsonObject { ["player.play_status/header.json"] = status.ToJsonString() };
				break;
			case "reregist":
				player["market"] = (string)request["market"];
				break;
			case "play_scenario":
				player["target_key"] = (string)request["target_key"];
				answer["command"] = "scene:Scenario";
				break;
			case "product_id_list":
				answer["product_ids"] = m_Store["products"].DeepClone();
				break;
			case "purchase":
				// Only a product the store sells is taken.
				if (!m_Store["products"].AsArray().Any(p => (string)p == (string)request["addon_id"])) answer["error_code"] = 2;
				else (player["purchases"] ?? (player["purchases"] = new JsonArray())).AsArray().Add(request.DeepClone());
				break;
		}
		return answer;
	}
}
