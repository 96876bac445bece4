/*
 * An abstract PropertyAttribute base with two string settings that default to empty.
 */
using UnityEngine;
namespace Spine.Unity {
	public abstract class SpineAttributeBase : PropertyAttribute {
		public string startsWith = string.Empty;
		public string dataField = string.Empty;
	}
}
