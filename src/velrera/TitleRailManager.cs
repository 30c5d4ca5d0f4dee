/*
 * Rail manager with empty Start and Update, so touches are not handled.
 */
using UnityEngine;

namespace velrera
{
	public class TitleRailManager : RailManager
	{
		void Start () {
		}

		void Update () {
		}
	}
}
