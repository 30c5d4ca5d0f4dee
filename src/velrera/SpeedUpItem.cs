/*
 * An item that adds EffectSpeed to a Train's speed rate for EffectTime seconds, reached through
 * acceleration, and gives enemies the same effect.
 */
using UnityEngine;

namespace velrera {
  public class SpeedUpItem : Item {
    public float EffectTime;
    public float EffectSpeed;
    
    /// プレイヤーのアイテム効果（プレイヤーを速くする）
    protected override void EffectPlayer(GameObject player) {
      player.GetComponent<Train>().setSpeedChange(EffectSpeed, EffectTime, false);
    }
    
    // 敵のアイテム効果（敵も同じく速くする）
    protected override void EffectEnemy(GameObject enemy) {
      EffectPlayer(enemy);
    }
    
  }
}
