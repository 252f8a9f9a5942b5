/*
 * Plain data for a player search: a result holds counts and a list of items, each with an id,
 * display name and online flag.
 */
using System.Collections.Generic;
using GameSparks.Core;

public class SearchPlayersItem
{
	public string playerId;
	public string displayName;
	public bool isOnline;
}

public class SearchPlayersResult
{
	public int totalCount;
	public int returnedCount;
	public List<SearchPlayersItem> players;
}
