using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Facebook user: the signed-in player (FacebookCore.me, with friends) or one of the friends.
/// scores holds each cloud-score board's score by board index, rank the player's place.
/// </summary>
public class FBprofile
{
	public string id;
	public string name;
	public string picture;	// photo url
	public Texture2D photo;
	public Dictionary<int, string> scores = new Dictionary<int, string>();
	public int rank;
	public List<FBprofile> friends = new List<FBprofile>();

	public static FBprofile FBfriend(string id, string name)
	{
		FBprofile friend = new FBprofile();
		friend.id = id;
		friend.name = name;
		return friend;
	}
}
