/*
 * Base for switch tiles. On init it replaces the plain floor tile child with its own tinted tile
 * unless Locked, or gives an existing arrow a different material when Locked. After that, each
 * Touthed call briefly highlights the tile.
 */
using UnityEngine;

namespace velrera
{
	public abstract class PointRail : Rail {

		[SerializeField] protected bool Locked = false;

		protected SpriteRenderer mTileRenderer;


		private Color touchedTileCol = new Color(1.0f, 0.9f, 0.5f, 1.0f);
		private Color usualTileCol;

		private int touchedCounter = 0;

		protected GameObject mArrow;

		// Update is called once per frame
		void Update () {
			// マウスで踏まれた判定をFlase
			if (mTileRenderer != null)
			{
				// Touthed sets the counter to 1, so the tint survives one Update and reverts on
				// the second Update after the last touch.
				touchedCounter--;
				if (touchedCounter < 0)
				{
					mTileRenderer.color = usualTileCol;
				}
			}

		}

		public override void init()
		{
			if (!mInisialized)
			{
				Transform tileTransform = transform.FindChild("scr_FloorTile");
				if (tileTransform != null) { Destroy(tileTransform.gameObject); }

				if (!Locked)
				{
					GameObject tileObj = (Resources.Load("velrera/Prefabs/PointFloorTile") as GameObject);
					tileObj = Instantiate(tileObj, transform.position, tileObj.transform.rotation) as GameObject;
					tileObj.transform.parent = transform;
					mTileRenderer = tileObj.GetComponent<SpriteRenderer>();
					// The base colour is saved for Update to restore; the int Random.Range below
					// excludes its upper bound, so the sorting order is 6 to 9.
					usualTileCol = mTileRenderer.color;

					// 鉄塔の上に来た時に微妙にずらす
					mTileRenderer.sortingOrder = UnityEngine.Random.Range(6, 10);
				}
				else if(mArrow != null)
				{
					// LockedだったらArrowの色を変える
					mArrow.transform.GetChild(0).renderer.material = Resources.Load("velrera/Graphics/Materials/scr_material_locked_arrow") as Material;
				}

				base.init();
			}
		}

		/// <summary>
		/// 踏まれた場合呼ぶ
		/// </summary>
		public override void Touthed()
		{
			// Locked switches have no tile renderer, so touching them changes nothing.
			if (mTileRenderer != null)
			{
				mTileRenderer.color = touchedTileCol;
				touchedCounter = 1;
			}
		}

	}

}
