/*
 * Shows a non-negative integer as a row of Digit children created from digitPrefab, one per
 * decimal digit. Awake measures the glyph width from this object's sprite and then clears that
 * sprite, so only the children draw. SetNum rebuilds and lays out the children only when the digit
 * count changes, then gives each child its digit. Child 0 holds the ones place.
 */
using UnityEngine;

namespace velrera
{
    public class NumberDisplay : MonoBehaviour
    {
        /// <summary>
        /// 左端を軸に動く
        /// RIGHT_CENTER→右端が軸
        /// CENTER_CENTER→真ん中
        /// LEFT_CENTER→左端が軸
        /// </summary>
        public enum Anchor
        {
            RIGHT_CENTER,
            CENTER_CENTER,
            LEFT_CENTER,
        }
        public Anchor anchor = Anchor.LEFT_CENTER;
        public GameObject digitPrefab;
        public int dispNum;
        public float margin;
        private float mScale;
        private SpriteRenderer mSR;
        private float mFontWidth;

        void Awake()
        {
            mSR = GetComponent<SpriteRenderer>();
            // Bounds are measured in world units, so they include this object's scale.
            // AdjustDigitPos divides by mScale to get back to local spacing.
            mFontWidth = mSR.bounds.size.x;
            mSR.sprite = null;
            mScale = transform.localScale.x;
            // Runs in Awake so the dispNum set in the Inspector shows at once.
            SetNum(dispNum);
        }

        void Update()
        {

        }

        public void SetNum(int num)
        {
            dispNum = num;

            // Negative numbers are shown as 0; 1234 needs 4 children.
            int length = Mathf.Max(num, 0).ToString().Length;
            if (length != transform.childCount)
            {
                CreateDigit(length);
                AdjustDigitPos();
            }
            SetDigits(num);
        }

        private void CreateDigit(int length)
        {
            int childCount = transform.childCount;
            for (int i = childCount - 1; i >= 0; i--)
            {
                GameObject oldChild = transform.GetChild(i).gameObject;
                // Destroy takes effect only at the end of the frame. Detaching first makes
                // childCount drop at once, so AdjustDigitPos and SetDigits see only the new
                // children.
                oldChild.transform.parent = null;
                Destroy(oldChild);
            }

            for (int i = 0; i < length; i++)
            {
                GameObject obj = Instantiate(digitPrefab) as GameObject;
                obj.transform.parent = transform;
                obj.transform.position = transform.position;
                obj.transform.localScale = new Vector3(1, 1, 1);
                obj.layer = gameObject.layer;
                SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
                // Copies sorting layer, order and color so the digits draw as the cleared
                // placeholder sprite did.
                sr.sortingLayerID = mSR.sortingLayerID;
                sr.sortingOrder = mSR.sortingOrder;
                sr.color = mSR.color;
            }
        }

        private void AdjustDigitPos()
        {
            int childCount = transform.childCount;

            for (int i = 0; i < childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;

                // スケール1で新規作成の場合に、localScaleが0.99999994になってしまう
                // 複数起こった結果、非常に大きい誤差に繋がる
                child.transform.localPosition = new Vector3(-(mFontWidth + margin) * i / mScale, 0, 0);

                switch (anchor)
                {
                    // 左端が軸
                    case Anchor.LEFT_CENTER:
                        // Shifts every child right by the full row width. Three digits end at 1.2,
                        // 0.6 and 0, so the leftmost one sits on the pivot.
                        child.transform.localPosition += new Vector3((mFontWidth + margin) * (childCount - 1) / mScale, 0, 0);
                        break;
                    // 真ん中が軸
                    case Anchor.CENTER_CENTER:
                        // Half that shift centres the row: 0.6, 0 and -0.6 for three digits.
                        child.transform.localPosition += new Vector3((mFontWidth + margin) * (childCount - 1) * 0.5f / mScale, 0, 0);
                        break;
                    // 右端が軸。何もせず。
                    case Anchor.RIGHT_CENTER:
                    default:
                        break;
                }
            }
        }
        //桁に数字を割り当てる
        private void SetDigits(int num)
        {
            // Example 507: child 0 gets 7, child 1 gets 0 and child 2 gets 5. SetNum has already
            // made childCount equal to the digit count.
            if (num <= 0) { num = 0; }
            int length = num.ToString().Length;
            int childCount = transform.childCount;
            for (int i = 0; i < length; i++)
            {
                transform.GetChild(i).gameObject.GetComponent<Digit>().SetDigit(num % 10);
                num /= 10;
            }
        }
    }
}
