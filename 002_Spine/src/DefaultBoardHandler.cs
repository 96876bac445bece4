/*
 * A pooled board object with no behaviour of its own.
 */
using UnityEngine;

public class DefaultBoardHandler : BMRecycler {
}
