/*
 * Shows one digit by picking the sprite in numberFont at the given index.
 */
using UnityEngine;

namespace velrera
{
    public class Digit : MonoBehaviour
    {
        public int dispDigit;
        private SpriteRenderer mRenderer;
        public Sprite[] numberFont = new Sprite[11];

        void Awake()
        {
            mRenderer = gameObject.GetComponent<SpriteRenderer>();
        }

        public void SetDigit(int num)
        {
            // Zero and negative values select element 0; any other value is used directly as the
            // index.
            if (num <= 0) { num = 0; }
            mRenderer.sprite = numberFont[num];
        }
    }
}
