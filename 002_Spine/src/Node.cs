/*
 * A tree node holding a Point, its parent node and its following nodes.
 */
using System.Collections.Generic;

public class Node
{
    public Point p;
    public Node parent;
    public List<Node> next;
}
