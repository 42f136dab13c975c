/*
 * Moves a water tile each frame using unscaled time, which is deltaTime divided by timeScale. It
 * pulses the tile's height, drifts it along x and wraps it back by size. It also keeps the tile on
 * the grid cell under the followed ship. Changing cell runs a jump: yMul shrinks to 0.3, the tile
 * snaps to the new cell, then yMul grows back to 1.
 */
using UnityEngine;

[System.Serializable]
public class SeaMove : MonoBehaviour {
	
	public Ship ship;
	public float size =50;
	public int myX;
	public int myZ;
	public int X;
	public int Z;
	public float offsetX;
	public float speed=1;
	public float yMul = 1;
	public int jump;
	public float time=1;
	public float dt;
	
	public void Update()
	{
		
		
		if (Time.timeScale == 0)
			dt = 0;
		else
		dt = Time.deltaTime / Time.timeScale;
		
		
		
		
		time += dt;
		
		if (dt>0 && Quality.WaterWaves())
		{
			int mulx;
			int mulz;
			if(Weather.storm)
			{
				mulx = 4;
				mulz = 6;
			}
			else
			{
				mulx = 1;
				mulz = 1;
			}
			// Vertical scale swings between 3/7 and 5/7 of mulz * yMul.
			transform.localScale = new Vector3(1.5f*mulx, mulz*yMul * (4+Mathf.Sin(time))/7, 1.5f*mulx);
			
				
			transform.position = new Vector3( transform.position.x + dt*speed, transform.position.y, transform.position.z);
			offsetX+=dt*speed;
		if (offsetX > size)
			{
				transform.position = new Vector3( transform.position.x-size , transform.position.y, transform.position.z);
				offsetX-=size;
			}
			
		}
		Ship shipToFollow = ShipControl.GetShip ();
		if (!shipToFollow && MultiplayerGame.instance && MultiplayerGame.instance.IsLocalPlayerObserver ()) {
			shipToFollow = MultiplayerGame.instance.GetOtherTeamShipToFollow ();
		}
			
		// Jump states: 0 means idle, 1 means shrinking, 2 means growing.
		if (jump == 1) {
				yMul -= dt;
				if (yMul < 0.3f) {
					yMul = 0.3f;
					myX = X;
					myZ = Z;
					transform.position = new Vector3 (myX, 0, myZ) * size + new Vector3 (offsetX, 0, 0);
					jump = 2;
				}
			} else if (jump == 2) {
				yMul += dt;
				if (yMul > 1) {
					yMul = 1;
					jump = 0;
				}
			} else if(shipToFollow && jump==0) {

			// Rounds to the nearest cell away from zero. With size 50, x = 30 gives cell 1 and x =
			// -30 gives cell -1.
			if (shipToFollow.transform.position.x >= 0)
				X = (int) ((shipToFollow.transform.position.x + size / 2) / size);
			else
				X = (int) ((shipToFollow.transform.position.x - size / 2) / size);
		
			if (shipToFollow.transform.position.z >= 0)
				Z = (int) ((shipToFollow.transform.position.z + size / 2) / size);
			else
				Z = (int) ((shipToFollow.transform.position.z - size / 2) / size);
		
			if (X != myX || Z != myZ) {
				jump = 1;
			}
		}
		
		
	}	
	

	
}
