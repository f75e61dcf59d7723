/*
 * Holds a resource's id, display name and color, defaulting to white.
 */
using UnityEngine;

public class ResourceType {
	public int		id;
	public string	name;
	public Color	color;

	public ResourceType ( int tid) {
		id						= tid;
		name					= "A resource";
		color					= Color.white;
	}	
}
