using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Pathfinder over the attack points beside each circle's wall points. Search adds a temporary
/// start and target point, links them into the graph, and unlinks them again before it returns.
/// </summary>
public class AStar : MonoBehaviour {


	//Points = innerCircle, wallpoints, outerwallpoints
	List<APoint> openList = new List<APoint>();
	List<APoint> closedList = new List<APoint>();
	List<APoint> aPoints = new List<APoint>();
	int aPointCount;
	General general;
	Vector2 targetV2;

	//Debug
	List<APoint> debugHasBeenOpenListed = new List<APoint>();


	void Awake(){
		general = GetComponent<General>();
	}


	/// <summary>
	/// aPoints is cleared first because RefreshPointList only appends. Neighbours are computed last
	/// because FindAPointWithPos searches the full list.
	/// </summary>
	public void Reset(){
		aPoints.Clear();
		debugHasBeenOpenListed.Clear();
		RefreshPointList(); 
		CalculateNeighboursForStationaryPoints(); //das funktioniert: hab ich oben die Punkte aufgelistet kann ich ihnen auch gleich ihre Nachbartn zuweisen
	}


	public void RefreshPointList(){
		foreach(Circle c in general.circles){
			foreach(WallPoint w in c.wallPoints){
				// Every wall point gets an inner point (isInner 1). An outer point (isInner 0) is
				// added only when the wall point has a connection.
				aPoints.Add(new APoint(w.attackPointInside, c, w, 1));
				if(w.HasConnection() > 0){
					aPoints.Add(new APoint(w.attackPointOutside, c, w, 0));
				}
			}
		}
		// Also used as the iteration cap for both loops in Search.
		aPointCount = aPoints.Count;
	}





	//Debugginghelpers

	void OnDrawGizmos(){
	}

	public APoint FindAPointWithPos(Vector2 tpos){
		foreach(APoint a in aPoints){
			// Points match by position within 0.2 units. The first match wins, and null means no
			// point lies that close.
			if((a.currentPos - tpos).magnitude < 0.2F){
				return a;
			}
		}
		return null;
	}


	public void CalculateNeighboursForStationaryPoints(){ // point tuples with neighbours
		foreach(APoint a in aPoints){
			CalculateNeighbourForWallPoint(a);
		}
	}

	public void CalculateNeighbourForWallPoint(APoint tpoint){ //for points which are attached to a wall

		if(tpoint.isInner == 1){ //INNER POINTS
			
			//Inner outer case
			if(tpoint.wallpoint.HasConnection() > 0){ 
				APoint otherPoint = FindAPointWithPos(tpoint.wallpoint.attackPointOutside);
				float otherDist = Vector2.Distance(tpoint.currentPos, otherPoint.currentPos);
				tpoint.AddNeighbour(otherPoint, otherDist, 0);
			}
			
			//Inner inner cases
			foreach(WallPoint w in tpoint.circle.wallPoints){
				if(w != tpoint.wallpoint){
					APoint otherPoint = FindAPointWithPos(w.attackPointInside);
					float otherDist = Vector2.Distance(tpoint.currentPos, otherPoint.currentPos);
					tpoint.AddNeighbour(otherPoint, otherDist, 0);
				}
			}
		}


		if(tpoint.isInner == 0){ // OUTER POINTS
			
			//Outer to inner case
			APoint otherPoint = FindAPointWithPos(tpoint.wallpoint.attackPointInside);
			float otherDist = Vector2.Distance(tpoint.currentPos, otherPoint.currentPos);
			tpoint.AddNeighbour(otherPoint, otherDist, 0);


			//Outer to outer case

			Circle otherOuterCircle = tpoint.circle.ConnectedCircleInDirection(tpoint.wallpoint.circleAreaToSplit);
			// The wall point on the connected circle is found by indexing wallPoints with the
			// opposite direction.
			WallPoint otherOuterWallPoint = otherOuterCircle.wallPoints[general.OppositeDirection(tpoint.wallpoint.circleAreaToSplit)];
			
			
			otherPoint = FindAPointWithPos(otherOuterWallPoint.attackPointOutside);
			otherDist = Vector2.Distance(tpoint.currentPos, otherPoint.currentPos);
			// The distance is split half to each side, so CostBetweenPoints divides each half by
			// its own circle's speedFactor.
			tpoint.AddNeighbour(otherPoint, otherDist * 0.5F, otherDist * 0.5F);
		}
	}

	public void CalculateNeighbourForNonWallPoint(APoint tpoint){ //always add neighbours for both sides, even if only one side is correct. Add a dist of 0 for the "False" sides
		    
		if(tpoint.isInner == 1){ //INNER POINTS
			
			//Inner inner cases
			foreach(WallPoint w in tpoint.circle.wallPoints){
				APoint otherPoint = FindAPointWithPos(w.attackPointInside);
				float otherDist = Vector2.Distance(tpoint.currentPos, otherPoint.currentPos);
				tpoint.AddNeighbour(otherPoint, otherDist, 0);
			}
		}

		if(tpoint.isInner == 0){ // OUTER POINTS
			
			//Outer to inner case
			WallPoint ourWallpoint = tpoint.circle.WallPointTowardsAPointOutsideOfTheInnerCircle(tpoint.currentPos);
			if(ourWallpoint == null){
				Debug.LogError("Ourwallpoint null!");
				return;
			}
			APoint otherPoint = FindAPointWithPos(ourWallpoint.attackPointOutside);
			if(otherPoint == null){
				Debug.LogError ("P = null. ourWallpoint: " + ourWallpoint.currentPos + " attpointOutside: " + ourWallpoint.attackPointOutside + "  tpoint: " + tpoint.currentPos);
				return;
			}

			float otherDist = Vector2.Distance(tpoint.currentPos, otherPoint.currentPos);
			tpoint.AddNeighbour(otherPoint, otherDist, 0);


			//Outer to outer case

			Circle otherOuterCircle = tpoint.circle.ConnectedCircleInDirection(ourWallpoint.circleAreaToSplit);
			WallPoint otherOuterWallPoint = otherOuterCircle.wallPoints[general.OppositeDirection(ourWallpoint.circleAreaToSplit)];
			
			
			otherPoint = FindAPointWithPos(otherOuterWallPoint.attackPointOutside);
			if(otherPoint == null){
				return;
			}
			otherDist = Vector2.Distance(tpoint.currentPos, otherPoint.currentPos);
			// A distance of 4 is stored as 1 on this circle's side and 2 on the other.
			tpoint.AddNeighbour(otherPoint, 0.25F * otherDist, 0.5F * otherDist); 
		}
	
	}


	//----------------------------------\\
	//-------The actual A* Search-------\\
	public List<Vector2> Search(Vector2 startV2, Vector2 newTargetV2, Player tplayer){
		targetV2 = newTargetV2;
		// Null is returned both here and when no path exists.
		if(startV2 == targetV2){ //OPTIMIZATION PHASE!
			return null;
		}
		//From start to end:
	
		Circle startCircle = general.CircleWithPoint(startV2.x, startV2.y, 0F);
		Circle targetCircle = general.CircleWithPoint(targetV2.x, targetV2.y, 0F);


		if(startCircle == null){
			Debug.LogWarning("Astar startpoint circle null");
			// A start off every circle falls back to the closest circle. A target off every circle
			// gives null.
			startCircle = general.ClosestCircleToPoint(startV2.x, startV2.y);
		}
		if(targetCircle == null){
			Debug.LogWarning("Astar targetpoint circle null");


			return null;
		}

		// Same circle and same area: the path is just the target, with no graph search.
		if(startCircle == targetCircle && startCircle.AreaWithPoint(startV2.x, startV2.y, 1) == targetCircle.AreaWithPoint(targetV2.x, targetV2.y, 1)){
			List<Vector2> returnList = new List<Vector2>();
			returnList.Add(targetV2);
			return returnList;
		}

		APoint startPoint = new APoint(startV2, startCircle, null, IsPointInner(startCircle, startV2)); 
		APoint targetPoint = new APoint(targetV2, targetCircle, null, IsPointInner(targetCircle, targetV2));
		
		CalculateNeighbourForNonWallPoint(startPoint); 
		CalculateNeighbourForNonWallPoint(targetPoint);

		//Not just oneway neighbourhood calculation
		for(int i = 0; i < targetPoint.neighbours.Count; i ++){
			targetPoint.neighbours[i].AddNeighbour(targetPoint, targetPoint.neighbourDistancesTheirSide[i], targetPoint.neighbourDistancesOurSide[i]); 
		}




		openList.Clear(); //just for safety
		closedList.Clear();
		

		openList.Add(startPoint);
		startPoint.aStarG = 0;

		// Every loop pass closes one point, so the loop runs at most aPointCount times.
		int errorTimer = aPointCount;
		int successfulPath = 0;
		float testF;
		APoint currentP;
		APoint testP;
		while(errorTimer > 0){
			errorTimer --;


			// Picks the lowest F by linear scan. On ties the earliest entry in openList wins.
			currentP = BestOpenListPoint(); //Sort !
			openList.Remove(currentP);
			closedList.Add(currentP); 

			for(int k = 0; k < currentP.neighbours.Count; k ++){
				testP = currentP.neighbours[k];

				// Closed points are never reopened.
				if(closedList.Contains(testP) == false){
					if(openList.Contains(testP) == false){
						openList.Add(testP);
						testP.aStarParent = currentP;
						testP.aStarH = Heuristic(testP, tplayer);
						// k indexes currentP's parallel neighbour lists, so the cost reads the
						// distances stored for this edge.
						testP.aStarG = testP.aStarParent. aStarG + CostBetweenPoints(testP.aStarParent, testP, k, tplayer);
						testP.aStarF = testP.aStarG + testP.aStarH;
					}
					else{//OpenList contains testP
						// This is a candidate G through currentP. The parent changes only if it is
						// strictly cheaper, and H stays as first computed.
						testF = currentP.aStarG + CostBetweenPoints(currentP, testP, k, tplayer);
						if(testF < testP.aStarG){//Update testP if cheaper through current point aStarn	
							testP.aStarParent = currentP;
							testP.aStarG = testF;
							testP.aStarF = testP.aStarH + testP.aStarG;
						
						}
					}
				}
			}
			// The target counts as reached only once it has been picked and closed, not when it is
			// first opened.
			if(closedList.Contains(targetPoint)){
				successfulPath = 1;
				break;
			}
			if(openList.Count <= 0){
				Debug.Log("Didnt find path because openlist is empty");
				successfulPath = 0;
				break;
			}
			
		}
		if(successfulPath == 0){ //Pathfinding not succesful
			Debug.Log ("Astar didn't find path. Errortimer: " + errorTimer);
			CleanStartAndTargetPoints(startPoint, targetPoint);
			return null;
		}



		List<Vector2> returnPath = new List<Vector2>();

		errorTimer = aPointCount;
		// Walks the parents back from the target. Insert(0) leaves the list ordered from start to
		// target.
		APoint backwardsPoint = targetPoint;

		returnPath.Add(backwardsPoint.currentPos); //Otherwise we kind of avoid going ontop of the castle with the next when we skip the first pos...
		successfulPath = 0;
		while(errorTimer > 0){
			errorTimer --;
			if(backwardsPoint == null){
				Debug.Log("Backwards point null!");
				break;
			}

			if(backwardsPoint.aStarParent == null){
				Debug.Log("Backwards astarparent null!");
				break;
			}
			backwardsPoint = backwardsPoint.aStarParent;
			returnPath.Insert(0, backwardsPoint.currentPos);
			if(backwardsPoint == startPoint){
				successfulPath = 1;
				break;
			}
		}
		if(successfulPath == 0){
			Debug.Log("Astar path construction didn't work");
			CleanStartAndTargetPoints(startPoint, targetPoint);
			return null;
		} 

		CleanStartAndTargetPoints(startPoint, targetPoint);

		// The start position is dropped unless the start lies inside its circle.
		if(IsPointInner(startPoint.circle, returnPath[0]) <= 0){
			returnPath.RemoveAt(0); // our own position
		}
		return returnPath;
	}






	//Helperfunctions

	private void CleanStartAndTargetPoints(APoint startPoint, APoint targetPoint){
		// Only the links back into the graph need removing. The temporary points' own lists are
		// discarded with them.
		foreach(APoint n in startPoint.neighbours){
			n.RemoveNeighbour(startPoint);
		}
		foreach(APoint n in targetPoint.neighbours){
			n.RemoveNeighbour(targetPoint);
		}
	}

	private APoint BestOpenListPoint(){ //Sort in this case would be more performant then unclever search
		// Points with F at or above this sentinel are never chosen. An empty open list returns
		// null.
		float bestF = 10000000000.0F;
		APoint bestPoint = null;
		foreach(APoint a in openList){
			if(a.aStarF < bestF){
				bestF = a.aStarF;
				bestPoint = a;
			}
		}
		return bestPoint;
	}

	private float Heuristic(APoint p, Player tplayer){
		// Manhattan distance to targetV2, which Search sets before any call.
		float dist = Mathf.Abs(p.currentPos.x - targetV2.x) + Mathf.Abs(p.currentPos.y-targetV2.y);

		if(p.circle.owner != tplayer){
			// For a circle not owned by tplayer: player id 1 always adds 15, and other players add
			// 70 only above an ownerCombinedAIValue of 30. A distance of 10 becomes 25 or 80.
			if(p.circle.ownerCombinedAIValue > 30F || tplayer.id == 1){ //Beeing towards the middle circle is quite important!
				if(tplayer.id == 1){
					dist += 15F;
				}
				else{
					dist += 70F;
				}
			}
		}
		return dist;

	}
	
	private float CostBetweenPoints(APoint p1, APoint p2, int p2Index, Player tplayer){ // point1 and point2 are the neighbours 
		float dist = 0;

		//Distance between points
		if(p1.circle == p2.circle){ 
			// Distance is divided by the terrain speedFactor. A factor of 0.5 doubles the cost.
			dist += p1.neighbourDistancesOurSide[p2Index] / p1.circle.terrainType.speedFactor;
		}
		else{
			dist += p1.neighbourDistancesOurSide[p2Index] / p1.circle.terrainType.speedFactor;
			dist += p1.neighbourDistancesTheirSide[p2Index] / p2.circle.terrainType.speedFactor;
		}
		// This applies only when both points sit on the same wall point, i.e. passing through that
		// wall, and a thing of another player occupies it.
		if(p1.wallpoint == p2.wallpoint && p1.wallpoint.thing != null && p1.wallpoint.thing.player != tplayer){ //AttackPenalty
			dist += p1.wallpoint.thing.thingType.pathFindingPenalty;
		}
		
		return dist;
	}

	private int IsPointInner(Circle c, Vector2 v2){ //For the non-wallpoints
		return c.PointIsInCircleNoConnections(v2.x, v2.y, 0);
	}
}


/// <summary>
/// A node of the A* graph. The aStar fields are overwritten by each Search.
/// </summary>
public class APoint{ //Wallpoints and Circlepoints - all points the operate on.

	public Vector2 currentPos;
	public Circle circle;
	public WallPoint wallpoint;
	public int isInner; // 0 outside 1 inside 2 threeexits
	public float aStarF;
	public float aStarG;
	public float aStarH; //Heuristik = Estimation from p to end
	public APoint aStarParent;

	public List<APoint> neighbours = new List<APoint>();
	/// <summary>
	/// The three lists are parallel and share indexes. Change them only through AddNeighbour and
	/// RemoveNeighbour.
	/// </summary>
	public List<float> neighbourDistancesOurSide = new List<float>(); //Distances are symmetrical (same as their side) for innerpoints, but not for outerpoints. Although symmetrical for our circlecase also 
	public List<float> neighbourDistancesTheirSide = new List<float>();

	
   	//ADD DISTANCES INSTEAD OF COSTS: cost the path dependence! f() = g() + h() -  from pB to end

	public APoint(Vector2 tcurrentPos, Circle tcircle, WallPoint twallPoint, int tisInner){
		currentPos = tcurrentPos;
		circle = tcircle;
		wallpoint = twallPoint;
		isInner = tisInner;

		aStarParent = null;
	}
	public void AddNeighbour(APoint tpoint, float distOurSide, float distTheirSide){
		neighbours.Add(tpoint);
		neighbourDistancesOurSide.Add(distOurSide);
		neighbourDistancesTheirSide.Add(distTheirSide);
	}
	/// <summary>
	/// Removes only the first occurrence.
	/// </summary>
	public void RemoveNeighbour(APoint tpoint){ // with its distances, so that the indexes keep matching
		int tindex = neighbours.IndexOf(tpoint);
		if(tindex >= 0){
			neighbours.RemoveAt(tindex);
			neighbourDistancesOurSide.RemoveAt(tindex);
			neighbourDistancesTheirSide.RemoveAt(tindex);
		}
	}
}
