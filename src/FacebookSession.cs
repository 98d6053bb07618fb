/*
 * Holds the values of one signed-in social-network session as read-only properties, which are set
 * once through the constructor, and renders them as a labelled multi-line text for logging (the
 * secret and the access token read "(hidden)").
 */
using UnityEngine;
using System.Text;

public class FacebookSession
{
	protected string _uid, _sessionKey, _secret, _baseDomain, _accessToken, _signature;
	/// <summary>
	/// The expiry is kept exactly as the double passed in, and nothing here converts its unit or
	/// checks it against the current time.
	/// </summary>
	protected double _expires;
	
	public FacebookSession(string uid, string sessionKey, string secret, double expires, string baseDomain, string accessToken, string signature)
	{
		_uid = uid;
		_sessionKey = sessionKey;
		_secret = secret;
		_expires = expires;
		_baseDomain = baseDomain;
		_accessToken = accessToken;
		_signature = signature;
	}

	public string uid { get { return _uid; } }
	public string sessionKey { get { return _sessionKey; } }
	public string secret { get { return _secret; } }
	public double expires { get { return _expires; } }
	public string baseDomain { get { return _baseDomain; } }
	public string accessToken { get { return _accessToken; } }
	public string signature { get { return _signature; } }
	
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		
		// Append returns the same builder, so reassigning sb has no effect. Each line is a label
		// followed by its value, and a null string value appends nothing after its label.
		sb = sb.Append(">> FACEBOOK SESSION:");
		sb = sb.Append("\n- uid: ").Append(uid);
		sb = sb.Append("\n- sessionKey: ").Append(sessionKey);
		sb = sb.Append("\n- secret: ").Append("(hidden)");
		sb = sb.Append("\n- expires: ").Append(expires);
		sb = sb.Append("\n- baseDomain: ").Append(baseDomain);
		sb = sb.Append("\n- accessToken: ").Append("(hidden)");
		sb = sb.Append("\n- signature: ").Append(signature);
		
		return sb.ToString();
	}
}
