/*
 * Keeps the three title-menu button lights in a fixed array so they can be switched as a group or
 * one at a time by button type. TitleManager calls SetBaseMaterialAll and then SetLightMaterial,
 * leaving only the chosen button glowing.
 */
using UnityEngine;

namespace velrera
{
    /// <summary>
    /// ボタンライト
    /// </summary>
    public class SUB_ButtonLightManager : MonoBehaviour
    {
        private static SUB_ButtonLightManager mInstance;
        public static SUB_ButtonLightManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType <SUB_ButtonLightManager>();
                }
                return mInstance;
            }
        }

        public SUB_ButtonLight rankingButtonLight;
        public SUB_ButtonLight optionButtonLight;
        public SUB_ButtonLight helpButtonLight;

        // 配列で保持しておくとアクセスしやすくなる
        private SUB_ButtonLight[] mButtonLights;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Start()
        {
            // Slot order (0 ranking, 1 option, 2 help) must match the numeric values of
            // BUTTON_TYPE, because SetLightMaterial uses that value directly as the index. Both
            // methods rely on Start having built this array.
            mButtonLights = new SUB_ButtonLight[3];
            mButtonLights[0] = rankingButtonLight;
            mButtonLights[1] = optionButtonLight;
            mButtonLights[2] = helpButtonLight;
        }

        /// <summary>
        /// 全てのボタンライトを非発光状態にする
        /// </summary>
        public void SetBaseMaterialAll()
        {
            for (int i = 0; i < mButtonLights.Length; i++)
            {
                // アクセスしてきた時にnullの時はスルー
                if (mButtonLights[i] != null)
                {
                    mButtonLights[i].ChangeMateral(SUB_ButtonLight.MATERIAL_TYPE.BASE);
                }
            }
        }

        /// <summary>
        /// 指定したボタンライトを発行状態にする
        /// </summary>
        /// <param name="type">変更したいボタンライトのID</param>
        public void SetLightMaterial(SUB_ButtonLight.BUTTON_TYPE type)
        {
            int typeID = (int)type;

            // アクセスしてきた時にnullの時はスルー
            if (mButtonLights[typeID] != null)
            {
                mButtonLights[typeID].ChangeMateral(SUB_ButtonLight.MATERIAL_TYPE.LIGHT);
            }
        }
    }
}
