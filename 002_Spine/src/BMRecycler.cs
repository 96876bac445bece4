using UnityEngine;

/// <summary>
/// Base of the pooled handlers; they live on OnEnable/OnDisable, which BMPool fires on get and abandon.
/// </summary>
public class BMRecycler : MonoBehaviour
{
}
