/*
 * Holds one leaderboard row: position, player name, score, platform and creation text. It has
 * plain get/set properties and a one-line text form.
 */
using UnityEngine;

/// <summary> Data model : Represents a rank's entry </summary>
public class Rank {
	private int position;
	private string name;
	private int score;
	private string platform;
	private string createdOn;

	public Rank(int position, string name, int score, string platform, string createdOn){
		this.position = position;
		this.name = name;
		this.score = score;
		this.platform = platform;
		this.createdOn = createdOn;
	}

	public int Position
	{
		get{return position;}
		set{position = value;}
	}

	public string Name
	{
		get{return name;}
		set{name = value;}
	}
	
	public int Score
	{
		get{return score;}
		set{score = value;}
	}

	public string Platform
	{
		get{return platform;}
		set{platform = value;}
	}

	public string CreatedOn
	{
		get{return createdOn;}
		set{createdOn = value;}
	}
	
	public override string ToString()
	{
		// Gives "position. name : score ( createdOn )", for example 3, "X", 120 becomes "3. X :
		// 120 ( … )"; platform is left out.
		return string.Empty + position + ". " + name + " : " + score + " ( " + createdOn + " )";
	}
}
