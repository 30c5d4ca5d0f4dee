/*
 * Stores a top-five score table in PlayerPrefs under keys built from TeamDefine.ID, a suffix and
 * the rank index, with an optional name kept in parallel for each rank. Inserting a score reads
 * the table, shifts lower entries down one slot and writes it back, so the lowest score drops out.
 * Score helpers compute points from a count and a combo. The player's own name is kept under a
 * separate key.
 */
using UnityEngine;

namespace velrera
{
	public class Ranking : MonoBehaviour {

		public static int rankNum = 5;

		public static string KeyInt = velrera.TeamDefine.ID + "_Ranking_int";
		public static string KeyName_int = velrera.TeamDefine.ID + "_Ranking_name_int";

		public static string KeyFloat = velrera.TeamDefine.ID + "_Ranking_Float";
		public static string KeyName_float = velrera.TeamDefine.ID + "_Ranking_name_float";

		public static string KeyName = velrera.TeamDefine.ID + "_Ranking_name";
				
		public static string TeamName = velrera.TeamDefine.ID + "_";

		public static void SetScore(int score) {
			int[] scores = new int[rankNum];

			LoadScore_Local(ref scores);

			int inputScore = score;

			// The displaced score is carried down. With stored 900,700,500,0,0 and input 600, slot
			// 2 takes 600 and 500 moves to slot 3, giving 900,700,600,500,0.
			for (int i=0; i<rankNum; i++) {
				int rankScore = scores[i];
				if ( rankScore < inputScore ) {
					scores[i] = inputScore;
					inputScore = rankScore;
				}
			}

			SaveScore_Local(scores);
		}

		public static void SaveScore_Local(int[] scores) {
			for (int i=0; i<scores.Length; i++) {
				PlayerPrefs.SetInt(KeyInt + i, scores[i]);
			}
		}

		public static void LoadScore_Local(ref int[] scores) {
			for (int i=0; i<scores.Length; i++) {
				scores[i] = PlayerPrefs.GetInt(KeyInt + i);
			}
		}

		public static int GetHighScore_Local() {
			return PlayerPrefs.GetInt(KeyInt + 0);
		}

		//順位の点数取得
		public static int GetScore_Local(int rank) {
			int[] scores = new int[rankNum];
			for (int i=0; i<scores.Length; i++) {
				scores[i] = PlayerPrefs.GetInt(KeyInt + i);
			}
			// rank is a 0-based index; values outside 0..4 throw.
			return scores[rank];
		}

		//順位取得
		public static int GetRank(int score) {
			for (int i=0; i<rankNum; i++) {
				int rankScore = PlayerPrefs.GetInt(KeyInt + i);
				// Returns a 1-based rank for the first slot the score beats; a score that beats no
				// slot returns rankNum, which is 5.
				if ( rankScore < score ) {
					//ランクはゼロオリジンだから+1する
					return i+1;
				}
			}
			return rankNum;
		}

		//名前取得
		public static string GetName(int rank) {
			return PlayerPrefs.GetString(KeyName_int + rank);
		}

		/// <summary>
		/// 合計スコア取得
		/// </summary>
		/// <returns>The total score.</returns>
		/// <param name="docnum">Docnum.</param>
		/// <param name="combo">Combo.</param>
		public static int GetTotalScore(int docnum, int combo) {
			// Example: docnum 3 gives a base of 3000, and combo 15 multiplies it by 1.5 for 4500;
			// the float result is truncated toward zero.
			float score = GetBaseScore(docnum) * (combo / 10.0f);
			return (int)score;
		}

		/// <summary>
		/// 基本スコア取得
		/// </summary>
		/// <returns>The base score.</returns>
		/// <param name="docnum">Docnum.</param>
		public static int GetBaseScore(int docnum) {
			float score = docnum * 1000;
			return (int)score;
		}

		// ------------------------------ ここから名前追加 ------------------

		public static void SetScore(int score, string name) {
			int[] scores = new int[rankNum];
			string[] names = new string[rankNum];
			
			LoadScore(scores, names);
			
			int inputScore = score;
			string inputName = name;
			
			bool isInserted = false;
			
			for (int i=0; i<rankNum; i++) {
				int rankScore = scores[i];
				string rankName = names[i];
				// After the first insertion, isInserted makes every later slot take the carried
				// entry, so names move with their scores even when values are equal.
				if ( rankScore < inputScore || isInserted) {
					scores[i] = inputScore;
					names[i] = inputName;
					inputScore = rankScore;
					inputName = rankName;
					isInserted = true;
				}
			}
			
			SaveScore(scores, names);
		}
		
		public static void SaveScore(int[] scores, string[] names) {
			for (int i=0; i<scores.Length; i++) {
				PlayerPrefs.SetInt(KeyInt + i, scores[i]);
				PlayerPrefs.SetString(KeyName_int + i, names[i]);
			}
		}

		public static void LoadScore(int[] scores, string[] names) {
			for (int i=0; i<scores.Length; i++) {
				scores[i] = PlayerPrefs.GetInt(KeyInt + i);
				names[i] = PlayerPrefs.GetString(KeyName_int + i);
			}
		}
		
		public static int GetHighScore() {
			return PlayerPrefs.GetInt(KeyInt + 0);
		}

		public static void ResetRanking() {
			for (int i=0; i<rankNum; i++) {
				PlayerPrefs.SetInt(KeyInt + i, 0);
				// Resets only ranks 0..rankNum-1 of the score keys, which the name-less SetScore
				// also uses.
				PlayerPrefs.SetString(KeyName_int + i, string.Empty);
			}
		}

	
		public static void SetMyName(string name) {
			PlayerPrefs.SetString(KeyName, name);
		}
		
		public static string GetMyName() {
			string name = PlayerPrefs.GetString(KeyName);
			
			// An unset key yields an empty string, which falls back to "Player".
			if ( name == null || name == string.Empty ) {
				return "Player";
			}
			
			return name;
		}


	}
}
