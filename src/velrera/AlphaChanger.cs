/*
 * Fades the alpha of a TextMesh or SpriteRenderer on this object along an animation curve, keeping
 * the RGB it had at start. Start caches the chosen component and its color; each Update advances
 * the GameTimer, samples the curve at the timer's progress and writes the color back.
 */
using UnityEngine;

namespace velrera
{
    public class AlphaChanger : MonoBehaviour
    {
        public enum TYPE
        {
            TEXT_MESH,
            SPRITE_RENDERER,
        }
        public GameTimer timer;
        private Color mInitColor;
        public AnimationCurve animCurve;
        private TextMesh mTM;
        private SpriteRenderer mSR;
        public TYPE type = TYPE.TEXT_MESH;

        void Start()
        {
            switch (type)
            {
                case TYPE.TEXT_MESH:
                    mTM = GetComponent<TextMesh>();
                    mInitColor = mTM.color;
                    break;
                case TYPE.SPRITE_RENDERER:
                    mSR = GetComponent<SpriteRenderer>();
                    mInitColor = mSR.color;
                    break;
            }
        }

        void Update()
        {
            timer.Update();
            Color col = mInitColor;
            // Only alpha comes from the curve. The curve is read at timeRate, so with a NORMAL
            // timer it is sampled from 0 to 1 and then held at its value at 1.
            col.a = animCurve.Evaluate(timer.timeRate);
            switch (type)
            {
                case TYPE.TEXT_MESH:
                    mTM.color = col;
                    break;
                case TYPE.SPRITE_RENDERER:
                    mSR.color = col;
                    break;
            }
        }
    }
}
