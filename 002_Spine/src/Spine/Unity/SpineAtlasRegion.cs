/*
 * An empty PropertyAttribute subclass with no members, usable as a marker on fields.
 */
using UnityEngine;
namespace Spine.Unity {
	public class SpineAtlasRegion : PropertyAttribute {
	}
}
