/*
 * Empty marker component; NavigationPuzzle reads each instance's transform position as one vertex
 * of its line, in list order.
 */
using UnityEngine;

namespace Puzzles.Navigation {
	public class NavigationPuzzlePoint : AbstractMonoBehaviour {

	}
}
