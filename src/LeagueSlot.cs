/*
 * Holds one league slot's state and saves it to a record as two fields: a "DataVersion" integer
 * and a binary "Data" stream. Save and Load must use the same field order: the id, the two flags,
 * rank, score and end date, then three count-prefixed lists, and from version 2 on, Owner and
 * ViewedResult. Duration comes from SlotId: slot 0 gives 1 day, slot 1 gives 7 days, slot 2 gives
 * 30 days, and any other id gives zero. DisplayEndDate returns the real EndDate once the slot has
 * started; before that it returns now plus that duration. IsComplete becomes true only once the
 * slot is joined, started and past EndDate.
 */
using System; using System.IO; using System.Collections; using System.Collections.Generic; using UnityEngine; public class LeagueSlot { public LeagueSlot() { LeagueId = string.Empty; LastRank = -1; LastScore = -1; Invites = new List<LeagueInvite>(); Players = new List<LeaguePlayer>(); ArenaScoreboards = new List<LeagueArenaScoreboard>(); Owner = string.Empty; } public int SlotId { get; set; } public string LeagueId { get; set; } public bool IsJoined { get; set; } public bool IsStarted { get; set; } public int LastRank { get; set; } public int LastScore { get; set; } public DateTime EndDate { get; set; } public List<LeagueInvite> Invites { get; set; } public List<LeaguePlayer> Players { get; set; } public List<LeagueArenaScoreboard> ArenaScoreboards { get; set; } public bool IsComplete { get { return IsJoined && IsStarted && DateTime.Now > EndDate; } } public DateTime DisplayEndDate { get { return IsStarted ? EndDate : DateTime.Now + Duration; } } public TimeSpan Duration { get { switch (SlotId) { case 0:  return TimeSpan.FromDays(1); case 1:  return TimeSpan.FromDays(7); case 2:  return TimeSpan.FromDays(30); } return TimeSpan.Zero; } }

	/// <summary>
	/// Save(record) writes this version; version 2 adds Owner and ViewedResult after the
	/// scoreboards.
	/// </summary>
	private const int c_dataVersion = 2;

	public string Owner { get; set; }
	public bool ViewedResult { get; set; }

	public void Save( SaveLoadManager.SaveLoadRecord record )
	{
		var versionField = record.GetSaveLoadField( "DataVersion" , true );
		versionField.Integer = c_dataVersion;
		
		var dataField = record.GetSaveLoadField( "Data" , true );
		var writer = dataField.BeginStreamWrite();
		// The version just stored is passed on, so the stream gets the matching version-2 tail.
		Save( writer , versionField.Integer );
		dataField.EndStreamWrite( writer );
	}
	public void Save( BinaryWriter writer, int version )
	{
		writer.Write( LeagueId ?? string.Empty );
		writer.Write( IsJoined );
		writer.Write( IsStarted );
		writer.Write( LastRank );
		writer.Write( LastScore );
		// EndDate is stored as UTC ticks, and Load turns it back into local time.
		writer.Write( EndDate.ToUniversalTime().Ticks );

		// Each list starts with its count, which Load reads to know how many entries follow.
		writer.Write( Invites.Count );
		foreach( var invite in Invites )
		{
			invite.Save( writer );
		}

		writer.Write( Players.Count );
		foreach( var player in Players )
		{
			player.Save( writer );
		}

		writer.Write( ArenaScoreboards.Count );
		foreach( var scoreboard in ArenaScoreboards )
		{
			scoreboard.Save( writer );
		}

		// Streams for versions below 2 end after the scoreboards.
		if( version >= 2 )
		{
			writer.Write(Owner ?? string.Empty);
			writer.Write(ViewedResult);
		}
	}

	public void Load( SaveLoadManager.SaveLoadRecord record )
	{
		// Stays -1 when the record has no DataVersion field, so the version-2 fields are not read.
		int version = -1;
		var versionField = record.GetSaveLoadField( "DataVersion" , false );
		if( versionField != null )
		{
			version = versionField.Integer;
		}

		var dataField = record.GetSaveLoadField( "Data" , false );
		// With no Data field the slot keeps its current values.
		if( dataField != null )
		{
			using( var reader = dataField.BeginStreamRead() )
			{
				Load( reader , version );
			}
		}
	}
	public void Load( BinaryReader reader, int version )
	{
		LeagueId = reader.ReadString();
		IsJoined = reader.ReadBoolean();
		IsStarted = reader.ReadBoolean();
		LastRank = reader.ReadInt32();
		LastScore = reader.ReadInt32();
		// A DateTime built from raw ticks has Unspecified kind, and ToLocalTime treats that kind
		// as UTC, which undoes the conversion in Save.
		EndDate = new DateTime( reader.ReadInt64() ).ToLocalTime();

		int count = reader.ReadInt32();
		Invites = new List<LeagueInvite>( count );
		for( int i=0; i<count; ++i )
		{
			var invite = new LeagueInvite();
			invite.Load( reader );
			Invites.Add( invite );
		}

		count = reader.ReadInt32();
		Players = new List<LeaguePlayer>( count );
		for( int i=0; i<count; ++i )
		{
			var player = new LeaguePlayer();
			player.Load( reader );
			Players.Add( player );
		}

		count = reader.ReadInt32();
		ArenaScoreboards = new List<LeagueArenaScoreboard>();
		for( int i=0;i<count; i++ )
		{
			var scoreboard = new LeagueArenaScoreboard();
			scoreboard.Load( reader );
			ArenaScoreboards.Add( scoreboard );
		}

		if( version >= 2 )
		{
			// Read errors here are swallowed, so a stream that ends early leaves unread fields at
			// their previous values.
			try
			{
				Owner = reader.ReadString();
				ViewedResult = reader.ReadBoolean( );
			}
			catch( Exception ) {}
		}

	}
}
