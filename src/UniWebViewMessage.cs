using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A UniWebView message is some like a HTTP request, which has some protocol and path in it. The message can also bring
/// some arguments. Because we are bring the webpage into Unity, these messages are expected to be the same as
/// HTTP reqeusts and can communicate with remote server. Then Unity will get the change from server to do
/// some reactions. When you returned false from UniWebView.ShouldClose delegate, a UniWebView message will be built.
/// </summary>
public struct UniWebViewMessage {

	/// <summary>
	/// Initializes a new instance of the <see cref="UniWebViewMessage"/> struct.
	/// </summary>
	/// <param name="rawMessage">
	/// Raw message url string. The string should contains two "://" to build three segments, which are 1) the protocol, 2) the path, and, optionally, 3) the args.
	/// The protocol should be a string. It could be anything like "UniWebView" or "MyConnecton". The path and arguments will be seperated beginning at a "?".
	/// Then arguments will be seperated with "&" and each argument is a key-value pair witch a "=". The protocol and path will be seperated with "://".
	/// </param>
	public UniWebViewMessage(string rawMessage) {
		// Assigning this first sets every field before the property setters run, as a struct
		// constructor requires. On a parse failure, scheme, path and args stay null.
		this = new UniWebViewMessage();
		this.rawMessage = rawMessage;

		string[] urlComponents = rawMessage.Split(new string[]{"://"}, System.StringSplitOptions.None);

		if (urlComponents.Length >= 2) {
			scheme = urlComponents[0];
			
			string urlString = string.Empty;
			
			for (int i = 1; i < urlComponents.Length; i++) {
				urlString += urlComponents[i];
			}
			
			var pathInfo = urlString.Split("?"[0]);
			path = pathInfo[0].TrimEnd(new char[]{'/'});
			
			args = new Dictionary<string, string>();
			
			if (pathInfo.Length > 1) {
				string pairStr = pathInfo[1];
				string[] pairs = pairStr.Split("&"[0]);

				foreach (string pair in pairs) {
					var words = pair.Split("="[0]);
					// Pairs without "=" are skipped and only the value is unescaped. Text after a
					// second "=" is dropped, and a repeated key keeps its last value.
					if (words.Length > 1) {
						args[words[0]] = WWW.UnEscapeURL(words[1]);
					}
				}
			}
		} else {
			Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: " + rawMessage);
		}
	}

	/// <summary>
	/// Gets the raw message string.
	/// </summary>
	public string rawMessage {
		get; private set;
	}

	/// <summary>
	/// Gets the scheme, which is the first segment of the raw message, before a "://".
	/// </summary>
	public string scheme {
		get; private set;
	}

	/// <summary>
	/// Gets the path, which is the second segment of the raw message, between a "://" and first "?" after "://".
	/// </summary>
	public string path {
		get; private set;
	}

	/// <summary>
	/// Gets the arguments, which is the third segment of the raw message, after the first "?" after "://".
	/// </summary>
	public Dictionary<string, string> args {
		get; private set;
	}
}
