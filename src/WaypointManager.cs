/*
 * In the editor, draws the NavMesh route through waypointList as a closed magenta loop whenever
 * this object is selected.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaypointManager : MonoBehaviour 
{
    public GameObject[] waypointList;

    void OnDrawGizmosSelected()
    {
        DrawLinesWithNavigation();
    }

    void DrawLinesWithNavigation()
    {
        int firstWayPoint = 0;
        int secondWayPoint = 1;
        List<Vector3> tempPath = new List<Vector3>();

        // Each waypoint is paired with the next, and the last wraps to the first: 3 waypoints give
        // 0→1, 1→2, 2→0. An area mask of -1 allows all areas.
        while (firstWayPoint < waypointList.Length)
        {
            if (secondWayPoint >= waypointList.Length)
                secondWayPoint = 0;
            NavMeshPath path = new NavMeshPath();
            NavMesh.CalculatePath(waypointList[firstWayPoint].transform.position, waypointList[secondWayPoint].transform.position, -1, path);
            // The corners of each leg are appended in order; a leg with no path adds none.
            for (int i = 0; i < path.corners.Length; i++)
            {
                tempPath.Add(path.corners[i]);
            }
            firstWayPoint++;
            secondWayPoint++;

        }


        int first = 0;
        int second = 1;
        // Draws from each corner to the next and from the last back to the first, which closes the
        // loop.
        while(first < tempPath.Count)
        {
            if (second >= tempPath.Count)
                second = 0;

            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(tempPath[first], tempPath[second]);

            first++;
            second++;
        }

       
    }

}
