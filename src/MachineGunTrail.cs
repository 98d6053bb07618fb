/*
 * Draws a short-lived two-point line for a shot. Create spawns the prefab and sets its endpoints,
 * then Start scrolls the texture along the line and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class MachineGunTrail : MonoBehaviour
{
	private float distance;
	private Renderer ren;
	
	private LineRenderer _line;
	
	public float texturePerMeter = 0.2f;
	public float trailDuration = 0.1f;
	public float trailSpeed = 40f;
	public float trailSize = 0.6f;
	
	/// <summary>
	/// Fetched lazily so SetPosition works when called right after Instantiate, before Start has
	/// run.
	/// </summary>
	private LineRenderer line
	{
		get
		{
			if(_line == null)
			{
				_line = GetComponent<LineRenderer>();
				_line.SetVertexCount(2);
			}
			
			return _line;
		}
	}
	
	private IEnumerator Start()
	{
		ren = renderer;
		
		ren.material.mainTextureOffset = new Vector2(1, 0);
		float startTime = Time.time;
		
		while(Time.time - startTime < trailDuration)
		{
			// The offset slides from 1 to minus the tiled length; for 50 m at 0.2 per meter that
			// is 1 to -10 over trailDuration.
			ren.material.mainTextureOffset = Vector3.Lerp(new Vector2(1, 0), new Vector2(-distance * texturePerMeter, 0),
										(Time.time - startTime) / trailDuration);
			yield return null;
		}
		
		Utils.SafeDestroy(gameObject);
	}
	
	public void SetPosition(Vector3 shootFrom, Vector3 aimAt)
	{
		distance = Vector3.Distance(shootFrom, aimAt);
		line.SetPosition(0, shootFrom);
		line.SetPosition(1, aimAt);
		// Tiles the texture once per 1/texturePerMeter meters; 50 m at 0.2 gives a scale of 10.
		line.material.mainTextureScale = new Vector2(distance * texturePerMeter, 1);
	}
	
	public static void Create(GameObject prefab, Vector3 src, Vector3 aimAt)
	{
		GameObject go = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		
		MachineGunTrail trail = go.GetComponent<MachineGunTrail>();
		trail.SetPosition(src, aimAt);
	}
}
