/*
 * Holds the ID string that prefixes Ranking's PlayerPrefs keys.
 */
using UnityEngine;

namespace velrera
{
	public class TeamDefine
	{
		public static readonly string	ID = "velrera";

	}
}
