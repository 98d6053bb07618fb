/*
 * Represents a social-network user, interned by id in a static pool so that every Create call with
 * the same id returns one shared object. Each person starts with a private copy of a default
 * picture texture. LoadPicture later overwrites that texture in place with the image downloaded
 * from the picture URL, so anything already showing the texture updates. Equality and hashing use
 * the id alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Person
{
	protected static Texture2D _defaultPicture;
	protected static Dictionary<string, Person> pool = new Dictionary<string, Person>();
	protected static ArrayList supportedImages = new ArrayList() { ".jpg", ".jpeg", ".png" };

	public static Texture2D defaultPicture
	{
		get
		{
			if(_defaultPicture == null)
			{
				_defaultPicture = (Texture2D)Resources.Load("default_user_pic");
				GameObject.DontDestroyOnLoad(_defaultPicture);
			}

			return _defaultPicture;
		}
	}


	protected string _id, _pictureUrl, _name, _firstName;
	protected Texture2D _picture;
	protected bool _picLoaded;


	private Person() { }
	private Person(string id, string name, string firstName, string pictureUrl)
	{
		_id = id;
		_name = name;
		_firstName = firstName;
		_pictureUrl = pictureUrl;
		// The pixels are copied into a new texture so that LoadImageIntoTexture writes into this
		// person's own texture and never into the shared default.
		_picture = new Texture2D(defaultPicture.width, defaultPicture.height, TextureFormat.ARGB32, false);
		_picture.SetPixels(defaultPicture.GetPixels());
		_picture.Apply();
		
		GameObject.DontDestroyOnLoad(_picture);
	}


	public string id { get { return _id; } }
	public string name { get { return _name; } }
	public string firstName { get { return _firstName; } }
	public string pictureUrl { get { return _pictureUrl; } }
	public Texture2D picture { get { return _picture; } }



	public static Person Create(string id, string name, string firstName, string pictureUrl)
	{
		Person p;

		// An existing pooled entry is returned unchanged, and the name and picture URL passed in
		// are ignored, so later profile changes for that id are not applied.
		if(pool.ContainsKey(id))
			p = pool[id];
		else
		{
			p = new Person(id, name, firstName, pictureUrl);
			pool.Add(id, p);
		}

		return p;
	}


	public Coroutine LoadPicture()
	{
		return LoadPicture(false);
	}

	public Coroutine LoadPicture(bool forceReload)
	{
		return Coroutines.Run(LoadPictureImpl(forceReload));
	}


	protected IEnumerator LoadPictureImpl(bool reload)
	{
		// Check if we have a valid URL for the picture.
		int dot = _pictureUrl.LastIndexOf('.');
		// The extension is the text from the last dot onward and the match is case-sensitive.
		// "a.png" passes, but "a.PNG" or "pic.jpg?x=1" (extension ".jpg?x=1") is skipped and the
		// default picture stays.
		string extension = dot >= 0 ? _pictureUrl.Substring(dot) : string.Empty;
		if(!supportedImages.Contains(extension))
			yield break;
		
		// Finish if the picture has been downloaded.
		if(_picLoaded && !reload)
			yield break;
			
		// Start the lookup
		WWW www = new WWW(_pictureUrl);
		yield return www;
		
		// A failed download keeps the picture as it was, and a later load tries again.
		if(www.error != null)
			yield break;
		
		www.LoadImageIntoTexture(_picture);
		_picLoaded = true;
	}




	public override string ToString()
	{
		return "(id: " + _id + ", name: " + _name + ", picture: " + _pictureUrl + ")";
	}

	public override bool Equals(object obj)
	{
		return obj is Person && this == (Person)obj;
	}

	public override int GetHashCode()
	{
		return id.GetHashCode();
	}

	~Person()
	{
		GameObject.Destroy(_picture);
	}

	public static bool operator==(Person a, Person b)
	{
		if(object.ReferenceEquals(a, b))
			return true;

		if( ((object)a == null) || ((object)b == null) )
			return false;

		return a.id == b.id;
	}

	public static bool operator!=(Person a, Person b)
	{
		return !(a == b);
	}
}
