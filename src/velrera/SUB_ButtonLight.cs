/*
 * ChangeMateral sets buttonObj's renderer material: BASE selects baseMaterial and any other value
 * selects lightMaterial.
 */
using UnityEngine;

namespace velrera {
public class SUB_ButtonLight : MonoBehaviour
{
	public enum BUTTON_TYPE
	{
		RANKING ,	// ランキングボタン
		OPTION ,	// オプションボタン
		HELP ,		// ヘルプボタン
	}
	public BUTTON_TYPE type = BUTTON_TYPE.RANKING;

	public GameObject buttonObj;
	public Material baseMaterial;
	public Material lightMaterial;

	public enum MATERIAL_TYPE
	{
		BASE ,	// 明るくない
		LIGHT ,	// 明るい
	}

	public void ChangeMateral( MATERIAL_TYPE type )
	{
		if( type == MATERIAL_TYPE.BASE )
		{	// 明るくない
			buttonObj.renderer.material = baseMaterial;
		}
		else
		{
			buttonObj.renderer.material = lightMaterial;
		}
	}

}
}
