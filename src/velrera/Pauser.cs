/*
 * Freezes and restores everything under a GameObject for a global pause. Each instance joins a
 * static list in Start and leaves it in OnDestroy, and the static Pause and Resume walk that list.
 * OnPause records which behaviours, awake rigidbodies, playing animations and particle systems
 * were active, then stops them. OnResume restarts the recorded items, restores their saved
 * velocities and clears the records so that the next pause can run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace velrera
{
	public class Pauser : MonoBehaviour {
		// ポーズ中にとめておきたいコンポーネント
		private Behaviour[]     mPauseBehavs;
		private Rigidbody[]     mRigidbodies;
		private Vector3[]       mRigidbodyVels;
		private Vector3[]       mRigidbodyAngleVels;
		private Rigidbody2D[]   mRigidbody2dBodies;
		private Vector3[]       mRigidbody2dVels;
		private float[]         mRigidbody2dAngleVels;
		private Animation[]     mAnimations;
		private ParticleSystem[] mParticleSystem;

		/// <summary>
		/// Shared by every instance; only objects whose Start has run are reached by Pause and
		/// Resume.
		/// </summary>
		private static List<Pauser> mTargets = new List<Pauser>();

		protected void Start() {
			mTargets.Add(this);
		}

		protected void OnDestroy() {
			mTargets.Remove(this);
		}

		protected void OnPause() {
			// A second Pause before Resume returns here, so the first snapshot is not overwritten
			// by the already-stopped state.
			if (mPauseBehavs != null) { return; }

			// GetComponentsInChildren includes the object's own components, so this Pauser
			// disables itself too; Pause and Resume still reach it because they call it directly.
			mPauseBehavs = Array.FindAll(
				GetComponentsInChildren<Behaviour>(),
				(Behaviour obj) => {
					return obj.enabled;
				});
			// もともと動いているコンポーネントだけをリストに入れる

			foreach (Behaviour behav in mPauseBehavs) {
				behav.enabled = false;
			}

			mRigidbodies = Array.FindAll(
				GetComponentsInChildren<Rigidbody>(),
				(Rigidbody obj) => {
					return !obj.IsSleeping();
				});
			// もともと動いているRigidbodyだけをリストに入れる

			mRigidbodyVels    = new Vector3[mRigidbodies.Length];
			mRigidbodyAngleVels = new Vector3[mRigidbodies.Length];

			for (int i = 0; i < mRigidbodies.Length; i++) {
				// 現在の速度を記録しておく
				mRigidbodyVels[i]       = mRigidbodies[i].velocity;
				mRigidbodyAngleVels[i]  = mRigidbodies[i].angularVelocity;

				// Velocities are saved before Sleep so Resume can put them back after WakeUp.
				mRigidbodies[i].Sleep();
			}

			mRigidbody2dBodies = Array.FindAll(
			
				GetComponentsInChildren<Rigidbody2D>(),
				(Rigidbody2D obj) => {
					return !obj.IsSleeping();
				});
			// もともと動いているRigidbody2Dだけをリストに入れる

			mRigidbody2dVels      = new Vector3[mRigidbody2dBodies.Length];
			mRigidbody2dAngleVels = new float[mRigidbody2dBodies.Length];

			for (int i = 0; i < mRigidbody2dBodies.Length; i++) {
				// 現在の速度を記録しておく
				mRigidbody2dVels[i]       = mRigidbody2dBodies[i].velocity;
				mRigidbody2dAngleVels[i] = mRigidbody2dBodies[i].angularVelocity;

				mRigidbody2dBodies[i].Sleep();
			}


			mAnimations = Array.FindAll(
				GetComponentsInChildren<Animation>(),
				(Animation obj) => {
					return obj.isPlaying;
				});
			// 再生中のAnimationだけをリストに入れる

			foreach (Animation anim in mAnimations) {
				// スピードを止める
				foreach (AnimationState state in anim) {
					// Speed 0 holds each clip at its current time; Resume sets the speed back to 1
					// rather than to any earlier speed.
					state.speed = 0f;
				}
			}

			mParticleSystem = Array.FindAll(
				GetComponentsInChildren<ParticleSystem>(),
				(ParticleSystem obj) => {
					return obj.isPlaying;
				});
			// 再生中のParticleSystemだけをリストに入れる

			foreach (ParticleSystem pSys in mParticleSystem) {
				// 停止
				pSys.Pause(true);
			}
		}

		protected void OnResume() {
			// Resume without a prior pause does nothing.
			if (mPauseBehavs == null) { return; }

			foreach (Behaviour behav in mPauseBehavs) {
				// 破棄されている場合があるので確認する
				if (behav) {
					// 動きを再開する
					behav.enabled = true;
				}
			}

			for (int i = 0; i < mRigidbodies.Length; i++) {
				// Unity's bool conversion is false for destroyed objects, so bodies removed during
				// the pause are skipped while the indexes still line up with the saved velocities.
				if (!mRigidbodies[i])   { continue; }

				mRigidbodies[i].WakeUp();
				// 速度を元に戻す
				mRigidbodies[i].velocity = mRigidbodyVels[i];
				mRigidbodies[i].angularVelocity = mRigidbodyAngleVels[i];
			}

			for (int i = 0; i < mRigidbody2dBodies.Length; i++) {
				if (!mRigidbody2dBodies[i])  { continue; }

				mRigidbody2dBodies[i].WakeUp();
				// 速度を元に戻す
				mRigidbody2dBodies[i].velocity = mRigidbody2dVels[i];
				mRigidbody2dBodies[i].angularVelocity = mRigidbody2dAngleVels[i];
			}

			foreach (Animation anim in mAnimations) {
				// スピードを戻す
				foreach (AnimationState state in anim) {
					state.speed = 1f;
				}
			}

			// The hierarchy is searched again rather than reusing the list from OnPause, so any
			// paused system found here is restarted.
			mParticleSystem = Array.FindAll(
				GetComponentsInChildren<ParticleSystem>(),
				(ParticleSystem obj) => {
					return !obj.isPlaying;
				});
			// 停止中のParticleSystemだけをリストに入れる
			
			foreach (ParticleSystem pSys in mParticleSystem) {
				// 再開
				if (pSys.isPaused) {
					pSys.Play(true);
				}

			}

			// Clearing mPauseBehavs is what lets the next OnPause run.
			mPauseBehavs     = null;
			mRigidbodies     = null;
			mRigidbodyVels    = null;
			mRigidbodyAngleVels = null;
			mRigidbody2dBodies     = null;
			mRigidbody2dVels    = null;
			mRigidbody2dAngleVels = null;
			mAnimations      = null;

		}

		public static void Pause() {
			foreach (Pauser pauser in mTargets) {
				pauser.OnPause();
			}
		}

		public static void Resume() {
			foreach (Pauser pauser in mTargets) {
				pauser.OnResume();
			}
		}
	

	}

}
