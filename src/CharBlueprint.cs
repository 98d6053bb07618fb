using System;

/// <summary>
/// Structure for describing a character that does not hold a reference to a prefab.  This is returned from
/// the server when getting information about a server challenge.  To compare a CharacterInformation and a CharBlueprint by name,
/// you can use the == and != operators in either order.
/// </summary>
public class CharBlueprint 
{
	protected string _name;
	protected int _id;
	protected int _speed;
	protected int _attack;
	protected int _defence;	
	
	/// <summary>
	/// The name comes from the id, so an id outside 0-4 makes the constructor throw
	/// ArgumentException.
	/// </summary>
	public CharBlueprint( int id, int speed, int attack, int defence )
	{
		_id = id;
		_name = CharBlueprint.Id2Name( _id );
		_speed = speed;
		_attack = attack;
		_defence = defence;
	}

	public string name
	{
		get
		{
			return _name;
		}
	}
	
	public int id
	{
		get
		{
			return _id;
		}
	}
	
	public int speed
	{
		get
		{
			return _speed;
		}
	}
	
	public int attack
	{
		get
		{
			return _attack;
		}
	}
	
	public int defence
	{
		get
		{
			return _defence;
		}
	}
	
	/// <summary>
	/// Mapping function for getting char names from ids.
	/// </summary>
	public static string Id2Name( int id )
	{
						
		string name;
		// Must stay the exact inverse of Name2Id; add new characters to both.
		switch( id )
		{
		case 0:
			name = "babydoll";	
			break;
			
		case 1:
			name = "sweetpea";
			break;
			
		case 2:
			name = "rocket";
			break;
			
		case 3:
			name = "amber";
			break;
			
		case 4:
			name = "blondie";
			break;
			
		default:
			throw new ArgumentException( "Argument 'id' has no matching name.", "id" );
		}
		
		return name;
	}
	
	/// <summary>
	/// Mapping function for getting character ids from there respective strings.  Used when receiving
	/// character information from the server as well as post-battle communication.
	/// </summary>
	public static int Name2Id( string name )
	{
		int id;
		switch( name )
		{
		case "babydoll":
			id = 0;	
			break;
			
		case "sweetpea":
			id = 1;
			break;
			
		case "rocket":
			id = 2;
			break;
			
		case "amber":
			id = 3;
			break;
			
		case "blondie":
			id = 4;
			break;
			
		default:
			throw new ArgumentException( "Argument 'name' has no matching id.", "name" );
		}
		
		return id;
	}

	public static bool Compare( CharBlueprint b, CharacterInformation i )
	{
		if (object.ReferenceEquals(b, i))
		{
			return true;
		}		
		
		if ((object)b == null || (object)i == null)
		{
			return false;
		}

		// Compares the blueprint name with nameKey, not the display name.
		if (b.name == i.nameKey)
			return true;

		return false;
	}
	
	public override bool Equals( object obj )
	{
		return obj is CharBlueprint && this == (CharBlueprint)obj;
	}
	
	public override int GetHashCode()
	{
		// No CharBlueprint==CharBlueprint operator is defined here, so Equals falls back to
		// reference equality, while this hash mixes every field.
		return this.name.GetHashCode() ^ this.id.GetHashCode() ^ this.speed.GetHashCode() ^ this.attack.GetHashCode() ^ this.defence.GetHashCode();
	}

	public static bool operator ==( CharBlueprint b, CharacterInformation i )
	{
		return Compare( b, i );
	}

	public static bool operator ==( CharacterInformation i, CharBlueprint b )
	{
		return Compare( b, i );
	}
	
	public static bool operator !=( CharBlueprint b, CharacterInformation i )
	{
		return ( Compare( b, i ) == false );
	}	

	public static bool operator !=( CharacterInformation i, CharBlueprint b )
	{
		return ( Compare( b, i ) == false );
	}
}
