/// <summary>
/// Holds one server challenge's data, all of it fixed at construction and exposed read-only. Two
/// challenges are equal when their id and hash match; score, date, challenger, character and level
/// are not compared, and GetHashCode combines only id and hash to stay consistent with that. The ==
/// operator returns true for two nulls through ReferenceEquals and false when just one side is
/// null; the casts to object avoid calling itself. Equals and != both go through ==.
/// </summary>
public class Challenge 
{
	protected int _id;
	protected string _hash;
	protected int _score;
	protected string _date;
	protected Person _challenger;
	protected CharBlueprint _character;
	protected int _levelId;

	public Challenge( int id, string hash, int score, string date, Person challenger, CharBlueprint character, int levelId )
	{
		_id = id;
		_hash = hash;
		_score = score;
		_date = date;
		_challenger = challenger;
		_character = character;
		_levelId = levelId;
	}
	
	public int id
	{
		get
		{
			return _id;
		}
	}
	
	public string hash
	{
		get
		{
			return _hash;
		}
	}
	
	public int score
	{
		get
		{
			return _score;
		}
	}
	
	public string date
	{
		get
		{
			return _date;
		}
	}
	
	public Person challenger
	{
		get
		{
			return _challenger;
		}
	}
	
	public CharBlueprint character
	{
		get
		{
			return _character;
		}
	}
	
	public int levelId
	{
		get
		{
			return _levelId;
		}
	}		
	
	public override bool Equals( object obj )
	{		
		return obj is Challenge && this == (Challenge)obj;
	}
	
	public override int GetHashCode()
	{
		return id.GetHashCode() ^ hash.GetHashCode();
	}
	
	public static bool operator ==( Challenge a, Challenge b )
	{
		if( object.ReferenceEquals( a, b ) )
		{
			return true;
		}		
		
		if( (object)a == null || (object)b == null )
		{
			return false;
		}
		
		return a.id == b.id && a.hash == b.hash;
	}
	
	public static bool operator !=( Challenge a, Challenge b )
	{
		return (a == b) == false;	
	}
}
