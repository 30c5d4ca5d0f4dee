/*
 * Sends the same tap messages as the 2D controller, but picks targets with a physics raycast from
 * the camera through the pointer on layerMask. Press sends OnButtonTapDown and remembers the hit
 * object. Holding sends OnButtonTap or OnButtonTapBeyond. Release sends OnButtonTapUp if the
 * pointer is still over that object, otherwise OnButtonTapBeyondUp, and then clears it.
 */
using UnityEngine;

namespace velrera
{
    public class ButtonSystemController3D : MonoBehaviour
    {
        public LayerMask layerMask;
        public GameObject cameraObj;
        private GameObject mTapObj = null;

        void Start()
        {
            if (cameraObj == null)
            {
                cameraObj = Camera.main.gameObject;
            }
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = cameraObj.camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                GameObject selectedObj = null;
                // Physics.Raycast reports the nearest hit within 100 world units of the camera, so
                // farther buttons cannot be tapped.
                if (Physics.Raycast(ray, out hit, 100, layerMask))
                {
                    // Messages go to the object that owns the hit collider.
                    selectedObj = hit.collider.gameObject;
                }
                if (selectedObj == null) { return; }
                selectedObj.SendMessage("OnButtonTapDown", SendMessageOptions.DontRequireReceiver);
                mTapObj = selectedObj;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (mTapObj == null) { return; }
                Ray ray = cameraObj.camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                GameObject selectedObj = null;
                if (Physics.Raycast(ray, out hit, 100, layerMask))
                {
                    selectedObj = hit.collider.gameObject;
                }
                // A miss leaves selectedObj null, so Equals fails and OnButtonTapBeyondUp is sent.
                if (mTapObj.Equals(selectedObj))
                {
                    mTapObj.SendMessage("OnButtonTapUp", SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    mTapObj.SendMessage("OnButtonTapBeyondUp", SendMessageOptions.DontRequireReceiver);
                }
                // Clearing mTapObj makes the hold and release branches do nothing until the next
                // press hits something.
                mTapObj = null;
            }
            else if (Input.GetMouseButton(0))
            {
                if (mTapObj == null) { return; }
                Ray ray = cameraObj.camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                GameObject selectedObj = null;
                if (Physics.Raycast(ray, out hit, 100, layerMask))
                {
                    selectedObj = hit.collider.gameObject;
                }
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
    }
}
