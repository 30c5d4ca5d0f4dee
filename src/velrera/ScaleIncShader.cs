/*
 * Each frame advances its timer and writes a curve-shaped value between from and to into the
 * material's _Outline property. While the timer's limitTime is below 0.5, it makes every child
 * mesh renderer blink.
 */
using UnityEngine;

namespace velrera {
  public class ScaleIncShader : MonoBehaviour {
    public AnimationCurve animationCurve;
    public GameTimer      timer;
    public float          from;
    public float          to = 1.0f;
    public Material       IncMaterial;

    private MeshRenderer[]  mMeshRenderers;
    private float               mTimer;

    void Awake() {
      mMeshRenderers = GetComponentsInChildren<MeshRenderer>();
    }

    void Update () {
      timer.Update();
      float value = Mathf.Lerp( from, to, animationCurve.Evaluate(timer.timeInverseRate) );
      IncMaterial.SetFloat( "_Outline", value );

      if ( timer.limitTime < 0.5f ) {
        mTimer += Time.deltaTime;
        if ( mTimer > 10 ) mTimer -= 10;
        // The flag flips every 1/12 s, for example hidden from 1/12 to 2/12 s; wrapping at 10
        // keeps the accumulated value small.
        if ( ( Mathf.FloorToInt( mTimer * 12 ) & 1 ) != 0 ) {
          changeRenderState( false );
        } else {
          changeRenderState( true );
        }
      } else {
        changeRenderState( true );
      }
    }

    private void changeRenderState( bool flag ) {
      for( int i = 0; i < mMeshRenderers.Length; i++ ) {
        mMeshRenderers[i].enabled = flag;
      }
    }
  }
}
