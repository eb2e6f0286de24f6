/*
 * Component whose Start and Update methods are empty.
 */
using UnityEngine;

public class TimelineParenting : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
