/*
 * Turns mouse button 0 into tap messages for 2D sprite buttons. On press it finds the frontmost
 * sprite collider under the pointer on layerMask, sends it OnButtonTapDown and remembers it. While
 * the button is held, that object gets OnButtonTap while still under the pointer and
 * OnButtonTapBeyond otherwise. On release it gets OnButtonTapUp only if it is still under the
 * pointer, and is then forgotten.
 */
using UnityEngine;

namespace velrera
{
    public class ButtonSystemController : MonoBehaviour
    {
        public LayerMask layerMask;
        public GameObject cameraObj;
        private GameObject mTapObj = null;

        void Start()
        {
            if (cameraObj == null)
            {
                // Camera.main finds the camera tagged MainCamera.
                cameraObj = Camera.main.gameObject;
            }
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Physics2D.OverlapPointAll uses only the x and y of this point, so its depth does
                // not matter.
                Vector3 target = cameraObj.camera.ScreenToWorldPoint(Input.mousePosition);

                GameObject selectedObj = GetFrontObj(target, layerMask);
                if (selectedObj == null)
                {
                    return;
                }
                selectedObj.SendMessage("OnButtonTapDown", SendMessageOptions.DontRequireReceiver);
                mTapObj = selectedObj;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (mTapObj == null) { return; }

                Vector3 target = cameraObj.camera.ScreenToWorldPoint(Input.mousePosition);
                GameObject selectedObj = GetFrontObj(target, layerMask);
                // Releasing over another object, or over nothing, sends no message to the pressed
                // object. mTapObj is cleared either way.
                if (selectedObj != null && mTapObj.Equals(selectedObj))
                {
                    selectedObj.SendMessage("OnButtonTapUp", SendMessageOptions.DontRequireReceiver);
                }
                mTapObj = null;
            }
            else if (Input.GetMouseButton(0))
            {
                if (mTapObj == null) { return; }

                Vector3 target = cameraObj.camera.ScreenToWorldPoint(Input.mousePosition);

                GameObject selectedObj = GetFrontObj(target, layerMask);
                // selectedObj can be null here; Equals then returns false and the object gets
                // OnButtonTapBeyond.
                if (mTapObj.Equals(selectedObj))
                {
                    mTapObj.SendMessage("OnButtonTap", SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    mTapObj.SendMessage("OnButtonTapBeyond", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        /// <summary>
        /// Skips colliders without a SpriteRenderer and keeps the highest sortingOrder. The
        /// comparison is strict, so ties keep the first collider found: orders 3, 5, 5 give index
        /// 1. Returns null when nothing is hit or no hit has a sprite.
        /// </summary>
        private GameObject GetFrontObj(Vector3 worldPos, LayerMask mask)
        {
            Collider2D[] hitCollider = Physics2D.OverlapPointAll(worldPos, mask);

            int max = hitCollider.Length;

            if (max == 0)
            {
                return null;
            }

            // Starting at int.MinValue lets any sortingOrder, including negative ones, win the
            // first comparison.
            int maxVal = int.MinValue;
            int index = -1;

            for (int i = 0; i < max; i++)
            {
                SpriteRenderer sp = hitCollider[i].GetComponent<SpriteRenderer>();

                if (sp == null)
                {
                    continue;
                }

                int spMax = sp.sortingOrder;

                if (maxVal < spMax)
                {
                    maxVal = spMax;
                    index = i;
                }
            }

            if (index == -1)
            {
                return null;
            }
            return hitCollider[index].gameObject;
        }
    }
}
