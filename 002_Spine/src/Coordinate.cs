/*
 * Maps between a hex-style puzzle board's cells, their linear indexes and world positions, and
 * provides small segment geometry helpers. Rows run downward in world y at sizeY per row, and odd
 * rows are shifted right by half a cell, so the world conversions and the neighbour lists both
 * branch on row parity. The board is width cells wide and centred on x=0.
 */
using System.Collections.Generic;
using UnityEngine;

public class Coordinate
{
    public static int width = 11;
    public static int height = 16;
    public static float sizeX = 1;
    public static float sizeY = 0.866f;
    
    public static PuzzleCtrl PC;

    /// <summary>
    /// Row-major: index 25 on the 11-wide board gives x=3, y=2.
    /// </summary>
    public static Point IndexToPuzzle(int index)
    {
        Point point;
        point.x = index % Coordinate.width;
        point.y = index / Coordinate.width;
        return point;
    }

    public static int PuzzleToIndex(int x, int y)
    {
        return x + y * width;
    }

    public static int PuzzleToIndex(Point point)
    {
        return PuzzleToIndex(point.x, point.y);
    }
    
    //월드 좌표를 퍼즐판의 인덱스값으로 변환한다.
    public static Point WorldToPuzzle(Vector3 position)
    {
		Point point = new Point();
        // Inverse of PuzzleToWorld: world y -0.866 rounds to row 1, then the odd-row half-cell
        // shift is removed, so x=-4.5 maps back to column 0.
        point.y = -(int)Mathf.Round(position.y / sizeY);
		
        if (point.y % 2 == 0)
			point.x = (int)Mathf.Round(position.x / sizeX + width / 2.0f - 0.5f);
        else
			point.x = (int)Mathf.Round((position.x - (sizeX / 2.0f)) / sizeX + width / 2.0f - 0.5f);
        return point;
    }

	public static Vector3 PuzzleToWorld(Point point)
	{
		return PuzzleToWorld (point.x, point.y);
	}

    //현재 퍼즐판 인덱스 값을 월드 포지션으로 변환한다.
	public static Vector3 PuzzleToWorld(int x, int y)
    {
        Vector3 position = Vector3.zero;
        position.y = -(y * sizeY);
        // Cell (0,0) lands at x=-5; on odd row 1 the half-cell offset moves column 0 to x=-4.5.
        if (y % 2 == 0)
            position.x = ((x - width / 2.0f + 0.5f) * sizeX);
        else
            position.x = ((x - width / 2.0f + 0.5f) * sizeX + (sizeX / 2.0f));
        position.z = 0;

        return position;
    }

    //이웃한 블럭들의 포인트값을 반환해준다. 블럭이 짝수, 홀수줄에 따라 다르다.
    public static List<Point> GetNeighborPoints(Point point)
    {
        // Returns six cells without bounds checks, so points off the board can appear and callers
        // must filter them.
        List<Point> neighborPoints = new List<Point>();
        neighborPoints.Add(new Point(point.x - 1, point.y));
        neighborPoints.Add(new Point(point.x + 1, point.y));

        if (point.y % 2 == 0)
        {
            neighborPoints.Add(new Point(point.x - 1, point.y + 1));
            neighborPoints.Add(new Point(point.x, point.y + 1));
            neighborPoints.Add(new Point(point.x - 1, point.y - 1));
            neighborPoints.Add(new Point(point.x, point.y - 1));
        }
        else
        {
            neighborPoints.Add(new Point(point.x, point.y + 1));
            neighborPoints.Add(new Point(point.x + 1, point.y + 1));
            neighborPoints.Add(new Point(point.x, point.y - 1));
            neighborPoints.Add(new Point(point.x + 1, point.y - 1));
        }

        return neighborPoints;
    }

	public static List<Point> GetNeighbor2Points(Point point, int count = 1)
	{
		List<Point> n2Points = GetNeighborPoints (point);
		// count 1 returns the direct neighbours; each further pass expands from every point
		// collected before that pass and appends those not already present by ==.
		for(int j = 1; j < count; j++)
		{
			int n2PointsCount = n2Points.Count;
			for(int i = 0; i < n2PointsCount; i++)
			{
				List<Point> n3Points = GetNeighborPoints(n2Points[i]);
				for( int k = 0; k < n3Points.Count; k++)
				{
					if (n2Points.FindIndex(item => item == n3Points[k]) < 0) {
						n2Points.Add(n3Points[k]);
					}
				}
			}
		}

		return n2Points;
	}

    //점으로부터 선분까지 가장 가까운 거리를 리턴한다.
    public static float GetDistancePointToLine(Vector2 vPoint, Vector2 vStart, Vector2 vEnd)
    {
        //선분의 길이가 0일 경우에는 일단 큰 값을 리턴.
        float L = (vEnd - vStart).magnitude;
        if (L == 0)
            return 999;
        // r is the point's projection onto the segment as a fraction of its length; outside 0..1
        // the foot lies beyond an end and 999 is returned. E.g. point (1,1), segment (0,0)-(2,0):
        // r=0.5, foot (1,0), distance 1.
        float r = ((vPoint.x - vStart.x) * (vEnd.x - vStart.x) + (vPoint.y - vStart.y) * (vEnd.y - vStart.y)) / (L * L);
        if (r < 0 || r > 1)
            return 999;

        Vector2 BC = new Vector2();
        BC.x = vStart.x + r * (vEnd.x - vStart.x);
        BC.y = vStart.y + r * (vEnd.y - vStart.y);

        return (BC - vPoint).magnitude;
    }

    /// <summary>
    /// 두 선분의 교차 여부를 판단해서 교차지점 좌표를 반환한다.
    /// </summary>
    /// <param name="AP1">선분 A 시작 좌표</param>
    /// <param name="AP2">선분 A 끝 좌표</param>
    /// <param name="BP1">선분 B 시작 좌표</param>
    /// <param name="BP2">선분 B 끝 좌표</param>
    /// <returns>교차 여부 및 교차점 좌표</returns>
    public static Vector3 GetIntersectPoint(Vector2 AP1, Vector2 AP2, Vector2 BP1, Vector2 BP2)
    {
        float t;
        float s;
        float under = (BP2.y - BP1.y) * (AP2.x - AP1.x) - (BP2.x - BP1.x) * (AP2.y - AP1.y);
        // Parallel or collinear segments give a zero denominator and return Vector3.zero, the same
        // value used for no crossing.
        if (under == 0) return Vector3.zero;

        float _t = (BP2.x - BP1.x) * (AP1.y - BP1.y) - (BP2.y - BP1.y) * (AP1.x - BP1.x);
        float _s = (AP2.x - AP1.x) * (AP1.y - BP1.y) - (AP2.y - AP1.y) * (AP1.x - BP1.x);

        t = _t / under;
        s = _s / under;

        if (t < 0.0 || t > 1.0 || s < 0.0 || s > 1.0) return Vector3.zero;
        // With under non-zero, _t and _s both zero means t=s=0, the segments meeting at their
        // shared start point; this case also returns zero.
        if (_t == 0 && _s == 0) return Vector3.zero;

		// E.g. A (0,0)-(2,2) and B (0,2)-(2,0): under=-8, t=s=0.5, giving (1,1).
		return new Vector3(AP1.x + t * (AP2.x - AP1.x), AP1.y + t * (AP2.y - AP1.y), 0);
    }
}
