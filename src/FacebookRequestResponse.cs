using System.Collections.Generic;

/// <summary>
/// The reply of a Facebook app request: cancelled by the player, or the request id and the ids it
/// went to.
/// </summary>
public class FacebookRequestResponse {
	public bool cancelled;
	public string request;
	public List<string> to;
}
