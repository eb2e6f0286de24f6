using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty component with no behaviour of its own.
/// </summary>
public class PerkMenuItem : MonoBehaviour
{
	private void Start ()
	{
		
	}

	private void Update ()
	{
		
	}
}
