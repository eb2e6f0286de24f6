/*
 * Component whose Start and Update methods are empty, so it adds no behaviour.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class MenuMainOption : MonoBehaviour
{
	private void Start ()
	{
		
	}

	private void Update ()
	{
		
	}
}
