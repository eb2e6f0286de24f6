/*
 * Interface exposing a read-only color and path string for an editor icon.
 */
using UnityEngine;

public interface IHierarchyIcon
{
		Color EditorIconColor { get; }
		string EditorIconPath { get; }


}
