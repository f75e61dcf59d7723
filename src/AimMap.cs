/*
 * Works out which cells a straight shot from position (x, y) can reach, using a 12 by 12 circle
 * mask. The constructor builds one circle's wall mask, tiles it into a 24 by 24 walls grid, then
 * fills canAimMaps[0] for the cell block along +x and canAimMaps[1] for the block along +y,
 * tracing each shot with CanAim. CanAim reads walls, so walls must be filled before the maps.
 */
using UnityEngine;
using System.Collections.Generic;



public class AimMap {

	public int x;
	public int y;

	private int size; //if this changes things after the first canaim loop need to change too
	private int radius;
	private float errorTimerStart;
	private float speed;

	//Rectangle with a circular cutoff
	public bool[,] oneCircleWalls;
	public bool[,] walls;
	public List<bool [,]> canAimMaps = new List<bool[,]>();

	public AimMap(int tx, int ty) { //for better performance we should make this static, but would cost a lot of memory
		size = 12;
		radius = 5;
		speed = 0.1F;
		errorTimerStart = 4 * size / speed;
		x = tx;
		y = ty;

		oneCircleWalls = new bool[size, size];
		Vector2 middle = new Vector2(size / 2F - 0.5F, size / 2F - 0.5F);

		for(int i = 0; i < size; i++){
			for(int k  = 0; k < size; k++){
				// Cells farther than radius from the centre (5.5, 5.5) become walls: (0, 0) lies
				// about 7.78 away and is walled.
				if(Vector2.Distance(new Vector2(i ,k), middle) <= radius){
					oneCircleWalls[i,k] = false;
				}
				else{
					oneCircleWalls[i, k] = true;
				}
			}
		}

			// (0, 5) lies about 5.52 from the centre, so these lines open a two by two gap at the
			// middle of each edge.
			oneCircleWalls[0, 5] = false;
			oneCircleWalls[0, 6] = false;
			oneCircleWalls[1, 5] = false;
			oneCircleWalls[1, 6] = false;

			oneCircleWalls[5, 0] = false;
			oneCircleWalls[6, 0] = false;
			oneCircleWalls[5, 1] = false;
			oneCircleWalls[6, 1] = false;
		
			oneCircleWalls[5, 10] = false;
			oneCircleWalls[6, 10] = false;
			oneCircleWalls[5, 11] = false;
			oneCircleWalls[6, 11] = false;
		
			oneCircleWalls[10, 5] = false;
			oneCircleWalls[10, 6] = false;
			oneCircleWalls[11, 5] = false;
			oneCircleWalls[11, 6] = false;

		walls = new bool[size * 2, size * 2];

		// Copies the mask into the lower-left, +x and +y quadrants; the quadrant offset in both
		// directions keeps its default false, which means open.
		for(int i = 0; i < size; i++){
			for(int k  = 0; k < size; k++){
				walls[i, k] = oneCircleWalls[i, k];
			}
		}
		for(int i = size; i < 2 * size; i++){
			for(int k  = 0; k < size; k++){
				walls[i, k] = oneCircleWalls[i - size, k];
			}
		}
		for(int i = 0; i < size; i++){
			for(int k  = size; k < 2 * size; k++){
				walls[i, k] = oneCircleWalls[i, k - size];
			}
		}
		int n = 0;
		canAimMaps.Add(new bool[size, size]);
		for(int i = 0; i < size; i++){
			for(int k = 0; k < size; k++){
				// Map 0 targets cell (size + i, k); map 1 below targets (i, size + k).
				canAimMaps[n][i, k] = CanAim(x, y, n, size + i, k);
			}
		}
		n = 1;
		canAimMaps.Add(new bool[size, size]);
		for(int i = 0; i < size; i++){
			for(int k = 0; k < size; k++){
				canAimMaps[n][i, k] = CanAim(x, y, n, i, size + k);
			}
		}

	}

	private bool CanAim(int x, int y, int n, int i, int k){
		


		Vector2 bulletTarget = new Vector2(i, k);
		
		Vector2 bulletPos = new Vector2(x, y);
		Vector2 delta = bulletTarget - bulletPos;
		Vector2 step = delta / delta.magnitude * speed;
		
		float errorTimer = errorTimerStart;
		// Steps the shot toward the target by speed; it fails once its floored position is a wall
		// cell and succeeds within one unit of the target.
		while(Vector2.Distance(bulletTarget, bulletPos) > 1F){
			errorTimer += 1;
			if(errorTimer < 0){
				Debug.LogError("Aimmap error");
				return true;
			}
			
			bulletPos += step;
			if(walls[Mathf.FloorToInt(bulletPos.x), Mathf.FloorToInt (bulletPos.y)]){
				return false;
			}

		}
		return true;
	}



}
