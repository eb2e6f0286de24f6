/*
 * Empty ScriptableObject type with no fields or methods, usable as an asset.
 */
using UnityEngine;

namespace MireZo.Tools
{
		public class Documentation :  ScriptableObject
		{
		
		}

}
