using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using ru.evrevex.logic;
using UnityEngine;

/// <summary>
/// The game's HTTP backend client, driven by AfApiAssigner: each request goes to the backend at
/// MainSettings.Backend and its answer comes back as response_jsonrpc (the body),
/// response_jsonrpc_error (no answer) or response_jsonrpc_rpcerror (an error status, with the body).
/// </summary>
public class AfApi : GameComponentBase
{
	public override event DLogicEvent OnResult;

	/// <summary>
	/// Stable id of this install, kept in PlayerPrefs "uuid"; a new one is made when it is missing.
	/// </summary>
	public static string UUID
	{
		get
		{
			string uuid = PlayerPrefs.GetString("uuid", string.Empty);
			if (uuid.Length == 0)
			{
				uuid = Guid.NewGuid().ToString();
				PlayerPrefs.SetString("uuid", uuid);
				PlayerPrefs.Save();
			}
			return uuid;
		}
	}

	/// <summary>
	/// args: the request kind ("send_init", "send_lb"; "send_" dropped, it is the path), the request's
	/// fields and the HTTP verb ("GET" sends them in the query, "POST" as a form).
	/// </summary>
	public void Do(params object[] args)
	{
		var fields = ((Dictionary<string, object>)args[1]).ToDictionary(f => f.Key, f => Convert.ToString(f.Value) ?? string.Empty);
		bool post = (string)args[2] == "POST";
		string url = "http://" + MainSettings.Backend + "/" + ((string)args[0]).Replace("send_", string.Empty);
		if (!post)
			url += "?" + string.Join("&", fields.Select(f => f.Key + "=" + Uri.EscapeDataString(f.Value)));
		var request = new HTTPRequest(new Uri(url), post ? HTTPMethods.Post : HTTPMethods.Get, Finished);
		if (post)
			foreach (var field in fields)
				request.AddField(field.Key, field.Value);
		request.Send();
	}

	private void Finished(HTTPRequest request, HTTPResponse response)
	{
		if (response == null)
			OnResult(this, new LogicEventArgs("response_jsonrpc_error", "no answer from " + MainSettings.Backend));
		else if (!response.IsSuccess)
			OnResult(this, new LogicEventArgs("response_jsonrpc_rpcerror", response.DataAsText));
		else
			OnResult(this, new LogicEventArgs("response_jsonrpc", response.DataAsText));
	}
}
