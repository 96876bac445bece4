using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class BubbleGrid : MonoBehaviour
{
    /// <summary>
    /// Indexed [position across, line]. Many loops below name their variables y and x the other way
    /// round, but the first index is still the position across, kept below rows.
    /// </summary>
    private BubbleHandler[,] grid;
    /// <summary>
    /// Set fills this when a bubble overwrites a cell holding a GhostBubble. SetRemainGhost later
    /// puts the ghost back or returns it to the pool.
    /// </summary>
    private BubbleHandler remainGhostBubble; // 공략되고 금방 붙는 유령 버블.

    /// <summary>
    /// Width of the board. Init sets it to 11, and it stays 0 until then.
    /// </summary>
    int rows;
    /// <summary>
    /// Line capacity: 100 after Init, and ExtendGrid adds 50 each call.
    /// </summary>
    int cols;
    /// <summary>
    /// One past the deepest line that Create or Set has filled; only Init lowers it. Scans use it
    /// so empty lines inside the board do not end them early.
    /// </summary>
    int lastCols;
    /// <summary>
    /// Start cell of the dove search. SetDovePosition sets it, and every GetDovePath call moves it
    /// to the cell found.
    /// </summary>
    Point dovePoint;

    /// <summary>
    /// Every Ice-type bubble that Create makes, in creation order. RemoveIce takes entries out and
    /// Init empties the list.
    /// </summary>
    List<BubbleHandler> initIces = new List<BubbleHandler>(); //초기 얼음
    /// <summary>
    /// Fraction of the cell size used as the hit radius in IsCollidingBubble. With sizeX 1, a
    /// bubble counts as hit within 0.59 of the path.
    /// </summary>
    float collisionRate = .59f; //임의로 설정한 값

    /// <summary>
    /// Returns any bubbles from the previous board to BMPool, then allocates a fresh 11 by 100
    /// board with no deepest line. On the first call rows and cols are still 0, so the return loop
    /// is skipped and the null grid is never read.
    /// </summary>
    public void Init()
    {
        for (int y = 0; y < rows; y++)
        {
            for (int x = 0; x < cols; x++)
            {
                if (grid[y, x] != null)
                    BMPool.Abandon(grid[y, x].gameObject);
            }
        }

        rows = 11;
        cols = 100;
        lastCols = 0;
        grid = new BubbleHandler[rows, cols];
        initIces.Clear();
        remainGhostBubble = null;
    }

    public BubbleHandler[,] Grid { get { return grid; } }

    /// <summary>
    /// Adds 50 lines and keeps every placed bubble at the same index. It copies into a wider
    /// temporary array, then allocates grid at the new size and copies back. Set calls it when a
    /// bubble lands at or past cols.
    /// </summary>
    public void ExtendGrid()
    {
        var temp = new BubbleHandler[11, cols + 50];
        for (int y = 0; y < rows; y++)
        {
            for (int x = 0; x < cols; x++)
            {
                temp[y, x] = grid[y, x];
            }
        }
        rows = 11;
        cols += 50;
        grid = new BubbleHandler[rows, cols];
        for (int y = 0; y < rows; y++)
        {
            for (int x = 0; x < cols; x++)
            {
                grid[y, x] = temp[y, x];
            }
        }
    }

    #region Line_Coordinate



    /// <summary>
    /// Counts every placed bubble, whatever its type or state.
    /// </summary>
    public int GetRemainCount()
    {
        int cnt = 0;
        for (int x = 0; x < cols; x++)
        {
            int emptyCount = 0;
            for (int y = 0; y < rows; y++)
            {
                if (grid[y, x] == null)
                {
                    ++emptyCount;
                }
                else
                {
                    ++cnt;
                }
            }
            if (x >= lastCols && emptyCount == rows) break;
        }

        return cnt;
    }

    /// <summary>
    /// Counts bubbles with type value 0 that are still in Stay, within the same scan limit as
    /// GetRemainCount.
    /// </summary>
    public int GetRemainNormalBubbleCount()
    {
        int cnt = 0;
        for (int x = 0; x < cols; x++)
        {
            int emptyCount = 0;
            for (int y = 0; y < rows; y++)
            {
                if (grid[y, x] == null)
                {
                    ++emptyCount;
                }
                else if (grid[y, x].bubbleInfo.t == 0 && grid[y, x].state == BubbleState.Stay)
                {
                    ++cnt;
                }
            }
            if (x >= lastCols && emptyCount == rows) break;
        }

        return cnt;
    }

    /// <summary>
    /// Counts Bird-type bubbles in any state.
    /// </summary>
    public int GetRemainBirdCount()
    {
        int cnt = 0;
        for (int x = 0; x < cols; x++)
        {
            int emptyCount = 0;
            for (int y = 0; y < rows; y++)
            {
                if (grid[y, x] == null)
                {
                    ++emptyCount;
                }
                else if (grid[y, x].bubbleInfo.t == (int)BubbleType.Bird)
                {
                    ++cnt;
                }
            }
            if (x >= lastCols && emptyCount == rows) break;
        }

        return cnt;
    }

    /// <summary>
    /// Counts Carrot-type bubbles in any state.
    /// </summary>
    public int GetRemainCarrotCount()
    {
        int cnt = 0;
        for (int x = 0; x < cols; x++)
        {
            int emptyCount = 0;
            for (int y = 0; y < rows; y++)
            {
                if (grid[y, x] == null)
                {
                    ++emptyCount;
                }
                else if (grid[y, x].bubbleInfo.t == (int)BubbleType.Carrot)
                {
                    ++cnt;
                }
            }
            if (x >= lastCols && emptyCount == rows) break;
        }

        return cnt;
    }

    public BubbleHandler GetWolf()
    {
	for (int x = 0; x < cols; x++)
	{
	    int emptyCount = 0;
	    for (int y = 0; y < rows; y++)
	    {
		if (grid[y, x] == null)
		    ++emptyCount;
		else if (grid[y, x].bubbleInfo.t == (int)BubbleType.Wolf)
		    return grid[y, x];
	    } // for y
	    if (x >= lastCols && emptyCount == rows)
		break;
	} // for x

	return null;
    }

    public void SetDovePosition()
    {
        dovePoint = new Point(5, lastCols + 2);
    }

    /// <summary>
    /// Expands one node onto line y-1 and returns the newly reached empty cells. Two sweeps start
    /// from the cells touching the node: leftward from curX and rightward from curX+1. Each sweep
    /// stops at the first occupied or already-checked cell. Every new node keeps the node it came
    /// from as parent. Its next list holds the cells already crossed in that sweep, which
    /// GetDovePath later replays.
    /// </summary>
    public List<Node> GetCanUpX(Node node, ref List<Point> checkedPointsUp, ref Node resultNode)
    {
        int curX = node.p.x;
        int curY = node.p.y - 1;
        // When the new line is odd, both sweeps start one position lower: curX-1 leftward and curX
        // rightward. If curX becomes -1, the left sweep does nothing and the right sweep starts at
        // 0.
        if (curY % 2 == 1) --curX;

        List<Node> movableNode = new List<Node>();
        List<Node> parent = new List<Node>();
        Point tp = new Point();

        #region To_SmallX
        tp.y = curY;
        for (int x = curX; x >= 0; --x)
        {
            tp.x = x;
            if (grid[x, curY] == null && !checkedPointsUp.Contains(tp))
            {
                Node upNode = new Node();
                upNode.p = tp;
                upNode.parent = node;
                upNode.next = new List<Node>(parent);
                movableNode.Add(upNode);
                // Marking the cell stops later sweeps, from this or other nodes, from adding it
                // again.
                checkedPointsUp.Add(tp);
                parent.Add(upNode);

                // resultNode tracks the reached cell with the lowest line index. Only a strictly
                // lower line replaces it, so on a tie the first cell found is kept.
                if (resultNode.p.y > curY)
                    resultNode = upNode;
            }
            else
            {
                break;
            }
        }
        #endregion

        #region To_BigX
        parent.Clear();
        // Odd lines hold one cell fewer: 11 positions on even lines, 10 on odd ones.
        int max = (curY % 2 == 0) ? rows : rows - 1;
        for (int x = curX + 1; x < max; ++x)
        {
            tp.x = x;
            if (grid[x, curY] == null && !checkedPointsUp.Contains(tp))
            {
                Node upNode = new Node();
                upNode.p = tp;
                upNode.parent = node;
                upNode.next = new List<Node>(parent);
                movableNode.Add(upNode);
                checkedPointsUp.Add(tp);
                parent.Add(upNode);

                if (resultNode.p.y > curY)
                    resultNode = upNode;
            }
            else
            {
                break;
            }
        }
        #endregion

        return movableNode;
    }

    private void GetPathUp(List<Node> movableXNode, int y, ref List<Point> checkedPointsUp, ref Node resultNode)
    {
        List<Node> nextMovableXNode = new List<Node>(); //임시 리스트

        for (; y > 0; --y)
        {
            nextMovableXNode.Clear();
            for (int i = 0, count = movableXNode.Count; i < count; ++i)
            {
                nextMovableXNode.AddRange(GetCanUpX(movableXNode[i], ref checkedPointsUp, ref resultNode));
            }

            if (nextMovableXNode.Count == 0)
            {
                break;
            }
            else
            {
                movableXNode = new List<Node>(nextMovableXNode);
            }
        }
    }

    /// <summary>
    /// Searches upward from the starting nodes, then steps down one line at a time toward lastCols.
    /// From every line reached downward it runs another upward search, so cells reached only by
    /// going around obstacles are found too. The walk down stops when nothing new is reached or a
    /// whole line proves empty.
    /// </summary>
    private void GetPath(List<Node> _movableXNode, int y, ref List<Point> checkedPointsUp, ref List<Point> checkedPointsDown, ref Node resultNode)
    {
        List<Node> movableXNode = new List<Node>(_movableXNode); //위, 아래로 갈 수 있는 노드를 순차적으로 검색하다가 Stack에 넣는다.

        GetPathUp(_movableXNode, y, ref checkedPointsUp, ref resultNode);

        //아래로 순차적 검색.
        List<Node> nextMovableXNode = new List<Node>(); //무의미한 객체(가르키는 객체만 사용)
        movableXNode = new List<Node>(_movableXNode);
        for (; y < lastCols; ++y)
        {
            nextMovableXNode.Clear();
            for (int i = 0, count = movableXNode.Count; i < count; ++i)
            {
                nextMovableXNode.AddRange(GetCanDownX(movableXNode[i], ref checkedPointsDown));
            }

            if (nextMovableXNode.Count == 0)
                break;

            // These upward searches share checkedPointsUp with the earlier ones. They add only
            // cells not yet reached, and they move resultNode only to a strictly lower line.
            GetPathUp(nextMovableXNode, nextMovableXNode[0].p.y, ref checkedPointsUp, ref resultNode);

            //현재 줄에 공간이 없으면 가장 높은 줄로 이동. 아래로 쭉 이동하다가 더 갈 곳 없으면 종료.
            if ((nextMovableXNode[0].p.y % 2 == 0 && nextMovableXNode.Count == rows) || (nextMovableXNode[0].p.y % 2 == 1 && nextMovableXNode.Count == rows - 1))
                break;

            movableXNode = new List<Node>(nextMovableXNode);
        }
    }

    /// <summary>
    /// Mirror of GetCanUpX for line y+1, with its own checked list. It leaves resultNode alone,
    /// because the target is the lowest line index reached.
    /// </summary>
    public List<Node> GetCanDownX(Node node, ref List<Point> checkedPointsDown)
    {
        int curX = node.p.x;
        int curY = node.p.y + 1;
        if (curY % 2 == 1) --curX;

        List<Node> movableNode = new List<Node>();
        List<Node> parent = new List<Node>();
        Point tp = new Point();

        #region To_SmallX
        tp.y = curY;
        for (int x = curX; x >= 0; --x)
        {
            tp.x = x;
            if (grid[x, curY] == null && !checkedPointsDown.Contains(tp))
            {
                Node tNode = new Node();
                tNode.p = tp;
                tNode.parent = node;
                tNode.next = new List<Node>(parent);
                movableNode.Add(tNode);
                checkedPointsDown.Add(tp);
                parent.Add(tNode);
            }
            else
            {
                break;
            }
        }
        #endregion

        #region To_BigX
        parent.Clear();
        int max = (curY % 2 == 0) ? rows : rows - 1;
        for (int x = curX + 1; x < max; ++x)
        {
            tp.x = x;
            if (grid[x, curY] == null && !checkedPointsDown.Contains(tp))
            {
                Node tNode = new Node();
                tNode.p = tp;
                tNode.parent = node;
                tNode.next = new List<Node>(parent);
                movableNode.Add(tNode);
                checkedPointsDown.Add(tp);
                parent.Add(tNode);
            }
            else
            {
                break;
            }
        }
        #endregion

        return movableNode;
    }

    /// <summary>
    /// Collects the run of empty cells on one line around curX: the cell itself if empty, then
    /// cells leftward and rightward up to the first occupied one. It uses no checked list. The
    /// given parent (null from GetDovePath) makes these nodes the roots of the path.
    /// </summary>
    public List<Node> GetMovableX(int curX, int curY, Node parent)
    {
        List<Node> movableNode = new List<Node>();
        List<Node> tempParent = new List<Node>();
        Point tp = new Point();

        #region Can_Move_Current_Position
        tp.y = curY;
        if (grid[curX, curY] == null)
        {
            tp.x = curX;
            Node tNode = new Node();
            tNode.p = tp;
            tNode.parent = parent;
            tNode.next = new List<Node>(tempParent);
            movableNode.Add(tNode);
            tempParent.Add(tNode);
        }
        #endregion

        #region To_SmallX
        // Cleared here so the side runs do not list the centre cell in their next chains.
        tempParent.Clear();
        for (int x = curX - 1; x >= 0; --x)
        {
            if (grid[x, curY] == null)
            {
                tp.x = x;
                Node tNode = new Node();
                tNode.p = tp;
                tNode.parent = parent;
                tNode.next = new List<Node>(tempParent);
                movableNode.Add(tNode);
                tempParent.Add(tNode);
            }
            else
            {
                break;
            }
        }
        #endregion

        #region To_BigX
        tempParent.Clear();
        int max = (curY % 2 == 0) ? rows : rows - 1;
        for (int x = curX + 1; x < max; ++x)
        {
            if (grid[x, curY] == null)
            {
                tp.x = x;
                Node tNode = new Node();
                tNode.p = tp;
                tNode.parent = parent;
                tNode.next = new List<Node>(tempParent);
                movableNode.Add(tNode);
                tempParent.Add(tNode);
            }
            else
            {
                break;
            }
        }
        #endregion

        return movableNode;
    }

    /// <summary>
    /// Finds the reachable empty cell with the lowest line index, starting from dovePoint, stores
    /// it as the new dovePoint and returns the route to it. The list starts at that target and
    /// walks back through the parents. Along the way it adds the sideways cells stored in each
    /// node's next chain.
    /// </summary>
    public List<Point> GetDovePath()
    {
        //checkedPoints. 이동할 수 있는 부분만 포함한다.
        List<Point> checkedPointsUp = new List<Point>();
        List<Point> checkedPointsDown = new List<Point>();

        Node resultNode = new Node();
        resultNode.p = dovePoint;

        List<Node> movableNode = new List<Node>();

        //이동중일 때 처리.
        if (grid[dovePoint.x, dovePoint.y] != null)
        {
            movableNode = new List<Node>(GetMovableX(dovePoint.x, dovePoint.y + 1, null));
            if (movableNode.Count > 0)
            {
                resultNode.p = movableNode[0].p;
            }
            else
            {
                Debug.LogError("@@@@@@@@@@@@@@@@ movableNode.Count == 0");
            }
        }
        else
        {
            movableNode = new List<Node>(GetMovableX(dovePoint.x, dovePoint.y, null));
        }
        GetPath(movableNode, dovePoint.y, ref checkedPointsUp, ref checkedPointsDown, ref resultNode);

        //관통인지 체크.
        bool isMovableDove = IsMovableDove(checkedPointsDown);

        List<Point> dovePathList = new List<Point>();

        // The next call starts from this cell. If no upward move was found, this is the start cell
        // itself.
        dovePoint = resultNode.p;

        Node prevNode = null;
        // Follows parent links from the target. The root has a null parent and is added alone,
        // without its next chain.
        for (Node node = resultNode; node != null; node = node.parent)
        {
            //중복을 허용하지 않고 경로를 탐색.
            if (node.parent != null)
            {
                if (prevNode == null || prevNode.p.y < node.p.y)
                {
                    dovePathList.Add(node.p);
                    for (int x = node.next.Count - 1; x >= 0; --x)
                    {
                        dovePathList.Add(node.next[x].p);
                    }
                }
                else
                {
                    for (int x = node.next.Count - 1; x >= 0; --x)
                    {
                        dovePathList.Add(node.next[x].p);
                    }
                    dovePathList.Add(node.p);
                }
            }
            else
            {
                dovePathList.Add(node.p);
            }
            prevNode = node;
        }

        return dovePathList;
    }

    //이동 경로안에 현재 줄(LastCols)이 포함되어있는지 체크함.
    private bool IsMovableDove(List<Point> checkedPointsDown)
    {
        // Returns true when the downward search reached any line at or past lastCols, that is,
        // past the deepest filled line.
        for (int i = 0, max = checkedPointsDown.Count; i < max; ++i)
        {
            if (checkedPointsDown[i].y >= lastCols)
            {
                return true;
            }
        }
        return false;
    }

    public Point GetDovePoint()
    {
        return dovePoint;
    }

    public int GetLastCols()
    {
        return lastCols;
    }

    public List<Point> GetVacantPoints()
    {
        List<Point> vacantList = new List<Point>();

        for (int y = 0; y < rows; ++y)
        {
            for (int x = 0; x < cols; ++x)
            {
                if (grid[y, x] == null)
                    continue;

                var neighbor = Coordinate.GetNeighborPoints(new Point(y, x));
                for (int i = 0; i < neighbor.Count; ++i)
                {
                    if (neighbor[i].x < 0 || neighbor[i].y < 1)
                        continue;

                    if ((neighbor[i].y % 2 == 1 && neighbor[i].x >= rows - 1) || (neighbor[i].y % 2 == 0 && neighbor[i].x >= rows))
                        continue;

                    if (neighbor[i].y >= cols)
                        continue;

                    if (grid[neighbor[i].x, neighbor[i].y] == null)
                    {
                        // A point is added only if vacantList.Contains does not already find it,
                        // so the cost of this check grows with the list.
                        if (!vacantList.Contains(new Point(neighbor[i].x, neighbor[i].y)))
                        {
                            vacantList.Add(new Point(neighbor[i].x, neighbor[i].y));
                        }
                    }
                }
            }
        }

        return vacantList;
    }

    /// <summary>
    /// 남아있는 버블의 컬러를 얻어옴
    /// </summary>
    /// <param name="calculateColorLineCount">Calculate color line count.</param>
    public List<int> GetRemainColor(int calculateColorLineCount)
    {
        List<int> colorList = new List<int>();
	int drawHigh = GetHighY() - calculateColorLineCount;
	drawHigh = (drawHigh <= 0) ? 0 : drawHigh;

        // 현재 줄 아래의 칼라를 순차적으로 검사함.
        for (int x = 0; x < rows; ++x)
        {
            for (int y = drawHigh; y < cols; ++y)
            {
                if (grid[x, y] == null)
                    continue;

                if (IsRemainTarget(grid[x, y].bubbleInfo.t))
                {
                    // A colour value above 9 holds two colours, in the tens and the units, as
                    // Create builds for Duo bubbles. Example: 42 adds 2 and 4. The unit digit is
                    // added for every target bubble.
                    if (!colorList.Contains(grid[x, y].bubbleInfo.c % 10))
                    {
                        colorList.Add(grid[x, y].bubbleInfo.c % 10);
                    }
                    if (grid[x, y].bubbleInfo.c > 9 && !colorList.Contains(grid[x, y].bubbleInfo.c / 10))
                    {
                        colorList.Add(grid[x, y].bubbleInfo.c / 10);
                    }
                }
            }
        }

        // Lines above drawHigh are read only when the lower window found no colour, and the result
        // can still be empty.
        if (colorList.Count > 0)
            return colorList;

        // 현재 줄에 색깔이 없으면 위쪽도 찾아봄.
        for (int x = 0; x < rows; ++x)
        {
            for (int y = 0; y < drawHigh; ++y)
            {
                if (grid[x, y] == null)
                    continue;

                if (IsRemainTarget(grid[x, y].bubbleInfo.t))
                {
                    if (!colorList.Contains(grid[x, y].bubbleInfo.c % 10))
                    {
                        colorList.Add(grid[x, y].bubbleInfo.c % 10);
                    }
                    if (grid[x, y].bubbleInfo.c > 9 && !colorList.Contains(grid[x, y].bubbleInfo.c / 10))
                    {
                        colorList.Add(grid[x, y].bubbleInfo.c / 10);
                    }
                }
            }
        }
        return colorList;
    }

    /// <summary>
    /// True for the types whose colour counts in GetRemainColor. Every other type, Bird, Wolf and
    /// Carrot among them, is skipped.
    /// </summary>
    bool IsRemainTarget(int type)
    {
        bool isTarget = false;

        switch (type)
        {
            case (int)BubbleType.StoneRainbow:
            case (int)BubbleType.LetterRainbowRed:
            case (int)BubbleType.ArrowUp:
            case (int)BubbleType.ArrowDownRight:
            case (int)BubbleType.ArrowDownLeft:
            case (int)BubbleType.ArrowLeft:
            case (int)BubbleType.Boomerang:
            case (int)BubbleType.LetterWarp:
            case (int)BubbleType.LetterWarp1:
            case (int)BubbleType.LetterWarp2:
            case (int)BubbleType.LetterWarp3:
            case (int)BubbleType.LetterWarp4:
            case (int)BubbleType.Normal:
            case (int)BubbleType.Ice:
            case (int)BubbleType.Rainbow:
            case (int)BubbleType.EventTypeNormal:
            case (int)BubbleType.BigBird:
                isTarget = true;
                break;
        }

        return isTarget;
    }

    /// <summary>
    /// Every placed bubble within the usual scan limit, ordered by line and then by position.
    /// </summary>
    public List<BubbleHandler> GetRemainBubbles()
    {
        List<BubbleHandler> list = new List<BubbleHandler>();

        for (int x = 0; x < cols; ++x)
        {
            int emptyCount = 0;
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] == null)
                {
                    ++emptyCount;
                }
                else
                {
                    list.Add(grid[y, x]);
                }
            }

            if (x >= lastCols && emptyCount == rows) break;
        }

        return list;
    }

    public List<BubbleHandler> GetBubblesInScreen(int screenTopY = -1)
    {
        List<BubbleHandler> list = new List<BubbleHandler>();

        if (screenTopY == -1)
            screenTopY = GetHighY() - 10;

        screenTopY = Mathf.Max(screenTopY, 0);

        for (int x = screenTopY; x <= screenTopY + 11; ++x)
        {
            int limit = (x % 2 == 0) ? rows : rows - 1;
            for (int y = 0; y < limit; ++y)
            {
                if (grid[y, x] == null)
                    continue;

                if (grid[y, x].state == BubbleState.Stay)
                    list.Add(grid[y, x]);
            }
        }

        return list;
    }

    public List<Point> GetEdgeBubblePointsInScreen()
    {
        var resultList = new List<Point>();

        // 현재 줄 기준 10줄 이전부터 찾는다.
        int high = GetHighY();
        int x = high;

        int limit;
        Point point = new Point();
        for (; x > 0 && x > high - 11; x--)
        {
            limit = (x % 2 == 0) ? rows : rows - 1;

            for (int y = 0; y < limit; ++y)
            {
                if (grid[y, x] == null || (grid[y, x] != null && grid[y, x].state != BubbleState.Stay))
                {
                    if (GetNeighborBubblesByState(y, x, BubbleState.Stay).Count > 0)        // 연결된 버블이 있으면
                    {
                        point.x = y;
                        point.y = x;
                        resultList.Add(point);
                    }
                }
            }
        }

        if (resultList.Count == 0)
        {
            // 화면 안에서는 비어있는 영역이 없으면 화면 밖을 다 찾아봄.
            for (; x > 0; x--)
            {
                limit = (x % 2 == 0) ? rows : rows - 1;

                for (int y = 0; y < limit; ++y)
                {
                    if (grid[y, x] == null || (grid[y, x] != null && grid[y, x].state != BubbleState.Stay))
                    {
                        if (GetNeighborBubblesByState(y, x, BubbleState.Stay).Count > 0)        // 연결된 버블이 있으면
                        {
                            point.x = y;
                            point.y = x;
                            resultList.Add(point);
                        }
                    }
                }

                if (resultList.Count > 0)
                    break;
            }
        }

        return resultList;
    }

    /// <summary>
    /// Puts the ghost saved by Set back into the cell named in its own bubbleInfo if that cell is
    /// empty again; otherwise it returns the ghost to BMPool. Either way the slot is cleared, and
    /// nothing happens when no ghost is saved.
    /// </summary>
    public void SetRemainGhost()
    {
        if (remainGhostBubble != null)
        {
            if (grid[remainGhostBubble.bubbleInfo.x, remainGhostBubble.bubbleInfo.y] == null)
            {
                grid[remainGhostBubble.bubbleInfo.x, remainGhostBubble.bubbleInfo.y] = remainGhostBubble;
                remainGhostBubble = null;
            }
            else
            {
                BMPool.Abandon(remainGhostBubble.gameObject);
                remainGhostBubble = null;
            }
        }
    }

    /// <summary>
    /// Marks every placed bubble within the scan limit Drop and returns them all. The grid keeps
    /// its references to them.
    /// </summary>
    public List<BubbleHandler> GetAllDropBubbles()
    {
        var list = GetRemainBubbles();
        for (int i = 0; i < list.Count; ++i)
        {
            list[i].state = BubbleState.Drop;
        }
        return list;
    }

    public int GetHighY()
    {
        int highY = 0;
        for (int x = 0; x < cols; ++x)
        {
            int emptyCount = 0;
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] == null)
                {
                    ++emptyCount;
                }
                else if (x >= highY)
                {
                    highY = x;
                }

            }

            if (x >= lastCols && emptyCount == rows) break;
        }
        return highY;
    }

    /// <summary>
    /// Returns every bubble on lines deadline through highY inclusive, of any type or state. The
    /// list is empty when deadline is greater than highY.
    /// </summary>
    public List<BubbleHandler> GetBubbleOverDeadline(int deadline, int highY)
    {
        var overBubbleList = new List<BubbleHandler>();

        for (int y = deadline; y <= highY; ++y)
        {
            for (int x = 0; x < rows; ++x)
            {
                if (grid[x, y] != null)
                {
                    overBubbleList.Add(grid[x, y]);
                }
            }
        }

        return overBubbleList;
    }

    /// <summary>
    /// Finds bubbles no longer held up. Bubbles on line 0 in Stay, and every Ice (not in Match),
    /// Wolf and EventTypeAfterRemainHarmfulIce bubble, act as anchors. Every other bubble starts as
    /// Unlink, and a flood from the anchors turns it back to Link. Match bubbles keep their state and
    /// are neither anchored nor reported.
    /// </summary>
    public List<BubbleHandler> GetUnLinkBubble(int parkingY)
    {
        // Holds the anchor bubbles. It grows during the flood fill below and serves as its queue.
        var checkPoint = new List<BubbleHandler>();

        // The scan limit is the larger of lastCols and parkingY, so lines up to parkingY are read
        // even past the deepest filled line.
        int limit = (lastCols > parkingY) ? lastCols : parkingY;

        int count;
        for (int x = 0; x < cols; ++x)
        {
            count = 0;
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] == null)
                {
                    count++;
                    continue;
                }

                if (x == 0 && grid[y, 0].state == BubbleState.Stay)
                {
                    checkPoint.Add(grid[y, 0]);
                    grid[y, 0].state = BubbleState.Link;
                }
                // ice는 링크로 만들고 배열에 넣어둔다.
                else if (grid[y, x].bubbleInfo.t == (int)BubbleType.Ice && grid[y, x].state != BubbleState.Match)
                {
                    checkPoint.Add(grid[y, x]);
                    grid[y, x].state = BubbleState.Link;
                }
                else if (grid[y, x].bubbleInfo.t == (int)BubbleType.Wolf)
                {
                    checkPoint.Add(grid[y, x]);
                    grid[y, x].state = BubbleState.Link;
                }
                else if (grid[y, x].bubbleInfo.t == (int)BubbleType.EventTypeAfterRemainHarmfulIce)
                {
                    checkPoint.Add(grid[y, x]);
                    grid[y, x].state = BubbleState.Link;
                }
                else if (grid[y, x].state == BubbleState.Match)
                {
                    continue;
                }
                else
                    grid[y, x].state = BubbleState.Unlink;
            }

            if (x >= limit && count == rows) break;
        }

        // checkPoint.Count is read on every pass, so neighbours appended inside the loop are
        // expanded too. Only Unlink bubbles are taken up, so each bubble is queued at most once,
        // and Match bubbles neither carry nor receive the link.
        for (int i = 0; i < checkPoint.Count; ++i)
        {
            var neighborPoint = Coordinate.GetNeighborPoints(new Point(checkPoint[i].bubbleInfo.x, checkPoint[i].bubbleInfo.y));
            for (int j = 0; j < neighborPoint.Count; ++j)
            {
                var neighbor = Get(neighborPoint[j]);
                if (neighbor != null)
                {
                    if (neighbor.state == BubbleState.Unlink)
                    {
                        neighbor.state = BubbleState.Link;
                        checkPoint.Add(neighbor);
                    }
                }
            }
        }

        // Whatever is still Unlink was not reached from any anchor.
        var unlinkList = new List<BubbleHandler>();

        for (int x = 0; x < cols; ++x)
        {
            count = 0;
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] == null)
                {
                    count++;
                    continue;
                }
                else if (grid[y, x].state == BubbleState.Unlink)
                {
                    unlinkList.Add(grid[y, x]);
                }
            }
            if (x >= limit && count == rows) break;
        }

        // Returns every Link and Unlink bubble to Stay, including the ones just listed. The
        // returned bubbles are therefore in Stay, and every earlier state other than Match has
        // been replaced.
        for (int x = 0; x < cols; ++x)
        {
            count = 0;
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] == null)
                    count++;
                else if (grid[y, x].state == BubbleState.Link || grid[y, x].state == BubbleState.Unlink)
                    grid[y, x].state = BubbleState.Stay;
            }
            if (x >= limit && count == rows) break;
        }

        return unlinkList;
    }

    /// <summary>
    /// Returns the Ice bubbles made by Create that have no neighbour in Stay, skipping null
    /// entries.
    /// </summary>
    public List<BubbleHandler> GetUnLinkIce()
    {
        var unlinkedIces = new List<BubbleHandler>();

        for (int i = 0, max = initIces.Count; i < max; ++i)
        {
            if (initIces[i] != null)
            {
                var list = GetNeighborBubbles(initIces[i]);
                bool hasStayNeighbor = false;
                for (int j = 0; j < list.Count; ++j)
                {
                    if (list[j].state == BubbleState.Stay)
                    {
                        hasStayNeighbor = true;
                        break;
                    }
                }
                if (!hasStayNeighbor)
                {
                    unlinkedIces.Add(initIces[i]);
                }
            }
        }

        return unlinkedIces;
    }
    #endregion

    /// <summary>
    /// Builds a Stay bubble from level data. It copies position and colour into a new info object,
    /// resolves random colours, takes a handler from BMPool under this transform and stores it in
    /// the grid. color is the pool of allowed colour values.
    /// </summary>
    public void Create(Data.Bubble bubble, int[] color, bool isEvent = false)
    {
        Vector3 position = Coordinate.PuzzleToWorld(bubble.x, bubble.y);
        position.z = 0;

        Data.Bubble bubbleInfo = new Data.Bubble();
        bubbleInfo.x = bubble.x;
        bubbleInfo.y = bubble.y;
        bubbleInfo.c = bubble.c;
        // Keeps lastCols one past the deepest line created.
        if (bubble.y + 1 > lastCols)
            lastCols = bubble.y + 1;

        if (isEvent)
            bubbleInfo.t = (int)BubbleType.EventTypeNormal;
        else
            bubbleInfo.t = bubble.t;

        // Duo becomes a Normal bubble carrying two entries of color, with the larger one in the
        // tens. Example: color {1,3,5} drawing 3 and then 1 gives 31. color needs at least two
        // entries, or the second draw indexes an empty list.
        if (bubbleInfo.t == (int)BubbleType.Duo)
        {
            List<int> colors = new List<int>(color);
            int firstColorIndex = colors[UnityEngine.Random.Range(0, colors.Count)];
            colors.Remove(firstColorIndex);
            int secondColorIndex = colors[UnityEngine.Random.Range(0, colors.Count)];

            if (firstColorIndex > secondColorIndex)
            {
                bubbleInfo.c = firstColorIndex * 10 + secondColorIndex;
            }
            else
            {
                bubbleInfo.c = secondColorIndex * 10 + firstColorIndex;
            }

            bubbleInfo.t = (int)BubbleType.Normal;
        }
        else if (bubbleInfo.t == (int)BubbleType.Rainbow || bubbleInfo.c == 99)
        {
            bubbleInfo.c = color[UnityEngine.Random.Range(0, color.Length)];
        }

        BubbleHandler bubbleHandler = BMPool.GetItem<BubbleHandler>("Bubble", transform);
        bubbleHandler.transform.localPosition = position;

        // A Wolf is moved 0.2 along -z. An Ice is recorded in initIces for the ice queries.
        if (bubbleInfo.t == (int)BubbleType.Wolf)
            bubbleHandler.transform.localPosition += Vector3.back * 0.2f;
        else if (bubbleInfo.t == (int)BubbleType.Ice)
            initIces.Add(bubbleHandler);

        //Create로 생성된 버블만(맵상에 고정된 버블) 이름에 [x,y]를 부여.
        bubbleHandler.name = "bubble[" + bubbleInfo.x + "," + bubbleInfo.y + "]";

        bubbleHandler.SetData(bubbleInfo, BubbleState.Stay);

        bubbleHandler.transform.localScale = Vector3.one * Coordinate.sizeX;

        // The bubble goes into the cell given by the source data, while the handler holds the copy
        // in bubbleInfo. For type 11 and Rainbow, the two colours differ.
        grid[bubble.x, bubble.y] = bubbleHandler;
    }

    /// <summary>
    /// Bounds-checked read that returns null outside the array. The check is rectangular, so
    /// position 10 on an odd line passes and returns whatever that cell holds.
    /// </summary>
    public BubbleHandler Get(int x, int y)
    {
        if (!IsValidPoint(x, y))
        {
            return null;
        }
        return grid[x, y];
    }

    public BubbleHandler Get(Point point)
    {
        if (!IsValidPoint(point.x, point.y))
        {
            return null;
        }
        return grid[point.x, point.y];
    }

    bool IsValidPoint(int x, int y)
    {
        if (x < 0 || y < 0 || x >= rows || y >= cols)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Placed bubbles around (x,y), using Coordinate.GetNeighborPoints. An out-of-range centre
    /// gives an empty list, and Get skips out-of-range neighbours.
    /// </summary>
    public List<BubbleHandler> GetNeighborBubbles(int x, int y)
    {
        List<BubbleHandler> list = new List<BubbleHandler>();

        if (!IsValidPoint(x, y))
            return list;

        List<Point> neighborPoints = Coordinate.GetNeighborPoints(new Point(x, y));

        for (int i = 0; i < neighborPoints.Count; ++i)
        {
            if (Get(neighborPoints[i]) != null)
            {
                list.Add(Get(neighborPoints[i]));
            }
        }

        return list;
    }

    /// <summary>
    /// Unlike GetNeighborBubbles, the centre is not bounds-checked here; only the neighbours go
    /// through Get.
    /// </summary>
    public List<BubbleHandler> GetNeighborBubblesByState(int x, int y, BubbleState state)
    {
        List<BubbleHandler> list = new List<BubbleHandler>();

        List<Point> neighborPoints = Coordinate.GetNeighborPoints(new Point(x, y));

        for (int i = 0; i < neighborPoints.Count; ++i)
        {
            var bubble = Get(neighborPoints[i]);
            if (bubble != null && bubble.state == state)
            {
                list.Add(bubble);
            }
        }

        return list;
    }

    public List<BubbleHandler> GetNeighborBubbles(BubbleHandler bubble)
    {
        return GetNeighborBubbles(bubble.bubbleInfo.x, bubble.bubbleInfo.y);
    }

    /// <summary>
    /// Places an existing handler at point. It reparents and moves the handler, writes point into
    /// its bubbleInfo and raises lastCols. A GhostBubble already in the cell is kept in
    /// remainGhostBubble instead of being dropped.
    /// </summary>
    public void Set(Point point, BubbleHandler bubble)
    {
        // 유령 버블은 7번에 공략당한 버블이 나가고 7을 넣기 전까지 잘못된 줄을 붙들게 된다.
        // 그래서 다른 버블이 있으면 지우고 7을 넣어준다.
        if (point.y < cols && grid[point.x, point.y] != null && grid[point.x, point.y].bubbleInfo.t == (int)BubbleType.GhostBubble)
        {
            remainGhostBubble = grid[point.x, point.y];
        }

        // A line at or past cols triggers one 50-line extension before the write.
        if (point.y >= cols)
            ExtendGrid();

        bubble.transform.parent = transform;

        Vector3 position = Coordinate.PuzzleToWorld(point);
        bubble.transform.localPosition = position;

        bubble.bubbleInfo.x = point.x;
        bubble.bubbleInfo.y = point.y;
        bubble.name = "bubble";

        // Overwrites the cell; any bubble already there other than a ghost is just replaced.
        grid[point.x, point.y] = bubble;

        if (point.y + 1 > lastCols)
            lastCols = point.y + 1;

    }

    /// <summary>
    /// Only clears the cell. The handler's GameObject is left to the caller, and lastCols is
    /// unchanged.
    /// </summary>
    public void Destroy(Point point)
    {
        if (grid[point.x, point.y] == null)
        {
            return;
        }
        grid[point.x, point.y] = null;
    }

    public void RemoveIce(BubbleHandler bubble)
    {
        if (initIces.Contains(bubble))
            initIces.Remove(bubble);
    }

    /// <summary>
    /// Filters initIces by state Ice rather than by type, so ice bubbles that have moved to another
    /// state are left out.
    /// </summary>
    public List<BubbleHandler> GetIceBubbles()
    {
        var iceBubbles = new List<BubbleHandler>();
        for (int i = 0, max = initIces.Count; i < max; ++i)
        {
            if (initIces[i] != null && initIces[i].state == BubbleState.Ice)
            {
                iceBubbles.Add(initIces[i]);
            }
        }
        return iceBubbles;
    }

    /// <summary>
    /// Returns bubbles in any of the five booster states, within the usual scan limit.
    /// </summary>
    public List<BubbleHandler> GetSpecialBubbles()
    {
        var specialBubbles = new List<BubbleHandler>();

        for (int x = 0; x < cols; ++x)
        {
            int count = 0;
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] == null)
                {
                    count++;
                    continue;
                }
                else if (grid[y, x].state == BubbleState.LineBurster || grid[y, x].state == BubbleState.CarrotMissile || grid[y, x].state == BubbleState.BubbleBurster || grid[y, x].state == BubbleState.TwinkleBomb || grid[y, x].state == BubbleState.BubbleBeam)
                {
                    specialBubbles.Add(grid[y, x]);
                }
            }
            if (x >= lastCols && count == rows) break;
        }

        return specialBubbles;
    }

    /// <summary>
    /// Returns bubbles in state Drop, scanning at least as far as parkingY, as GetUnLinkBubble
    /// does.
    /// </summary>
    public List<BubbleHandler> GetDropBubbles(int parkingY)
    {
        int limit = (lastCols > parkingY) ? lastCols : parkingY;

        var result = new List<BubbleHandler>();

        for (int x = 0; x < cols; ++x)
        {
            int count = 0;
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] == null)
                {
                    count++;
                    continue;
                }
                else if (grid[y, x].state == BubbleState.Drop)
                {
                    result.Add(grid[y, x]);
                }
            }
            if (x >= limit && count == rows) break;
        }

        return result;
    }

    /// <summary>
    /// Returns every bubble whose state matches, within the usual scan limit.
    /// </summary>
    public List<BubbleHandler> GetBubbles(BubbleState state)
    {
        var result = new List<BubbleHandler>();

        for (int x = 0; x < cols; ++x)
        {
            int count = 0;
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] == null)
                {
                    count++;
                    continue;
                }
                else if (grid[y, x].state == state)
                {
                    result.Add(grid[y, x]);
                }
            }
            if (x >= lastCols && count == rows) break;
        }

        return result;
    }

    /// <summary>
    /// Returns every bubble whose type value equals typeIndex, within the usual scan limit.
    /// </summary>
    public List<BubbleHandler> GetBubbles(int typeIndex)
    {
        var result = new List<BubbleHandler>();

        for (int x = 0; x < cols; ++x)
        {
            int count = 0;
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] == null)
                {
                    count++;
                    continue;
                }
                else if (grid[y, x].bubbleInfo.t == typeIndex)
                {
                    result.Add(grid[y, x]);
                }
            }
            if (x >= lastCols && count == rows) break;
        }

        return result;
    }

    /// <summary>
    /// True only for the four arrow directions.
    /// </summary>
    public bool IsArrowType(int type)
    {
        bool isArrow = false;

        switch (type)
        {
            case (int)BubbleType.ArrowUp:
            case (int)BubbleType.ArrowDownRight:
            case (int)BubbleType.ArrowDownLeft:
            case (int)BubbleType.ArrowLeft:
                isArrow = true;
                break;
        }

        return isArrow;
    }

    public List<BubbleHandler> GetArrowBubbles()
    {
        var result = new List<BubbleHandler>();

        for (int x = 0; x < cols; ++x)
        {
            int count = 0;
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] == null)
                {
                    count++;
                    continue;
                }
                else if (IsArrowType(grid[y, x].bubbleInfo.t))
                {
                    result.Add(grid[y, x]);
                }
            }
            if (x >= lastCols && count == rows) break;
        }

        return result;
    }

    /// <summary>
    /// Returns the CounterRemain and CounterRemainOrigin bubbles.
    /// </summary>
    public List<BubbleHandler> GetChangeSpikeBubbles()
    {
        var result = new List<BubbleHandler>();

        for (int x = 0; x < cols; ++x)
        {
            int count = 0;
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] == null)
                {
                    count++;
                    continue;
                }
                else if (grid[y, x].bubbleInfo.t == (int)BubbleType.CounterRemain ||
                    grid[y, x].bubbleInfo.t == (int)BubbleType.CounterRemainOrigin)
                {
                    result.Add(grid[y, x]);
                }
            }
            if (x >= lastCols && count == rows) break;
        }

        return result;
    }

    /// <summary>
    /// Same as GetChangeSpikeBubbles, plus Rainbow bubbles.
    /// </summary>
    public List<BubbleHandler> GetChangeBubbles()
    {
        var result = new List<BubbleHandler>();

        for (int x = 0; x < cols; ++x)
        {
            int count = 0;
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] == null)
                {
                    count++;
                    continue;
                }
                else if (grid[y, x].bubbleInfo.t == (int)BubbleType.Rainbow ||
                    grid[y, x].bubbleInfo.t == (int)BubbleType.CounterRemain ||
                    grid[y, x].bubbleInfo.t == (int)BubbleType.CounterRemainOrigin)
                {
                    result.Add(grid[y, x]);
                }
            }
            if (x >= lastCols && count == rows) break;
        }

        return result;
    }

    /// <summary>
    /// Returns Boomerang bubbles as well as GhostBubble ones.
    /// </summary>
    public List<BubbleHandler> GetGhostBubbles()
    {
        var result = new List<BubbleHandler>();

        for (int x = 0; x < cols; ++x)
        {
            int count = 0;
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] == null)
                {
                    count++;
                    continue;
                }
                else if (grid[y, x].bubbleInfo.t == (int)BubbleType.Boomerang || grid[y, x].bubbleInfo.t == (int)BubbleType.GhostBubble)
                {
                    result.Add(grid[y, x]);
                }
            }
            if (x >= lastCols && count == rows) break;
        }

        return result;
    }

    /// <summary>
    /// Tests whether a straight move from startPos to endPos passes within sizeX * collisionRate of
    /// a placed bubble. Only the cell under the segment's midpoint and that cell's neighbours are
    /// checked, and GhostBubble cells never block.
    /// </summary>
    public bool IsCollidingBubble(Vector3 startPos, Vector3 endPos)
    {
        Vector3 middlePos = (startPos + endPos) * 0.5f;
        Point puzzlePos = Coordinate.WorldToPuzzle(transform.InverseTransformPoint(middlePos));

        float hitDistance = Coordinate.sizeX * collisionRate;

        BubbleHandler bubble;
        var neighborList = Coordinate.GetNeighborPoints(puzzlePos);
        neighborList.Add(puzzlePos);

        for (int i = 0, imax = neighborList.Count; i < imax; ++i)
        {
            bubble = Get(neighborList[i]);
            if (bubble != null && bubble.bubbleInfo.t != (int)BubbleType.GhostBubble)
            {
                float distance = Coordinate.GetDistancePointToLine(transform.position + Coordinate.PuzzleToWorld(neighborList[i]), startPos, endPos);
                // Example: with sizeX 0.5 the radius is 0.295, so a cell centre 0.3 from the
                // segment does not count as a hit.
                if (distance <= hitDistance)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void SetIceShine(int colNumber)
    {
        for (int x = Mathf.Max(colNumber - 9, 0); x <= colNumber; ++x)
        {
            for (int y = 0; y < rows; ++y)
            {
                if (grid[y, x] != null && grid[y, x].bubbleInfo.t == (int)BubbleType.Ice)
                {
                    grid[y, x].SetIceShine();
                }
            }
        }
    }
}
