/*
 * Tags an object as inside or outside through one enum field, which defaults to outside.
 */
using UnityEngine;

public class Environment : MonoBehaviour
{
	public enum EnvironmentType
	{
		inside,
		outside
	}
	
	public EnvironmentType environmentType = EnvironmentType.outside; 
}
