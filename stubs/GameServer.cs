// Stand-in for the game's web server, on 127.0.0.1 at the port the host chooses: create (a new muid),
// set (nickname, nation, today's score, tank), rank (world and same-nation lists by score, the caller's
// positions, the gifts waiting) and payment (CODE 288 for a transaction already paid).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Messages;
using UnityEngine;

public class GameServer
{
	private readonly HttpListener listener = new HttpListener();
	private readonly Dictionary<string, RANKITEM> users = new Dictionary<string, RANKITEM>();
	private readonly HashSet<string> paid = new HashSet<string>();
	public List<GIFTITEM> gifts = new List<GIFTITEM>();
	public List<string> requests = new List<string>();

	public GameServer(int port)
	{
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		listener.BeginGetContext(OnRequest, null);
	}

	public void Stop() => listener.Close();

	private void OnRequest(IAsyncResult result)
	{
		HttpListenerContext context;
		try
		{
			context = listener.EndGetContext(result);
			listener.BeginGetContext(OnRequest, null);
		}
		catch (ObjectDisposedException)
		{
			return;
		}
		string body = new StreamReader(context.Request.InputStream).ReadToEnd();
		string path = context.Request.Url.AbsolutePath.Trim('/');
		ResponseData response;
		lock (users)
		{
			requests.Add(path + " " + body);
			response = Answer(path, body);
		}
		byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(response));
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	private ResponseData Answer(string path, string body)
	{
		var response = new ResponseData { STATUS = true, CODE = 200, RESDATA = new RESDATA() };
		if (path == "create")
		{
			response.RESDATA.muid = Guid.NewGuid().ToString("N");
			users[response.RESDATA.muid] = new RANKITEM();
			return response;
		}
		if (path == "payment")
		{
			response.CODE = paid.Add(JsonUtility.FromJson<PaymentData>(body).market_payno) ? 200 : 288;
			return response;
		}
		RequestData request = JsonUtility.FromJson<RequestData>(body);
		if (!users.TryGetValue(request.muid ?? "", out RANKITEM user))
		{
			return new ResponseData { CODE = 404, RESDATA = new RESDATA { error = "unknown muid" } };
		}
		user.nation = request.nation;
		if (path == "set")
		{
			user.nickname = request.nickname;
			user.score = int.Parse(request.todayscore);
			user.tank = request.tankskin;
			return response;
		}
		response.RESDATA.USERRANK = users.Values.OrderByDescending(u => u.score).ToList();
		response.RESDATA.USERLOCALRANK = response.RESDATA.USERRANK.FindAll(u => u.nation == user.nation);
		response.RESDATA.MYRANK = new MYRANK { myrankscore = response.RESDATA.USERRANK.IndexOf(user) + 1, myranklocalscore = response.RESDATA.USERLOCALRANK.IndexOf(user) + 1 };
		response.RESDATA.gift = gifts;
		return response;
	}
}
