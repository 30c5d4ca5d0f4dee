/*
 * Runs the result panel. Start ranks and saves the run's score, shows or hides the new-record
 * object and fills three TextMeshes with three-digit numbers. It also plays the window sound,
 * swaps the stage BGM for the result BGM and hides ButtonManager. Update then waits on waitTimer
 * and slides the panel vertically along animCurve from fromY to toY over animTimer. After that it
 * runs the closing voice, pause and popups a single time.
 */
using UnityEngine;

namespace velrera
{
    /// <summary>
    /// リザルトの管理をするスクリプト
    /// </summary>
    public class ResultManager : MonoBehaviour
    {
        private bool mIsNewRecode;  // 新記録かどうか

        public GameTimer waitTimer;      // 待つ
        public GameTimer animTimer;      // 演出時間用

        public AnimationCurve animCurve; // 演出用のカーブ

        public float fromY = 12f;   // 始点Y
        public float toY;           // 終点Y
        private Vector3 mPos;       // 自分の位置

        private bool mIsVoice = true;

        public GameObject scoreNumObj;      // スコアの数字オブジェ
        public GameObject highScoreNumObj;  // ハイスコアの数字オブジェ
        public GameObject newRecodeObj;     // 新記録オブジェ
        public GameObject stageNumObj;      // ステージ数のオブジェ

        // Use this for initialization
        void Start()
        {
            // スコアの取得
            int s = SystemManager.Instance.score;
            string n = Ranking.GetMyName();
            // 新記録かどうか判定
            if (Ranking.GetRank(s) == 1)
            {
                mIsNewRecode = true;
            }
            // Saving comes after the rank check, so the score is ranked against the earlier
            // records and not against itself.
            Ranking.SetScore(s, n);
            // 新記録なら新記録オブジェを出す
            if (mIsNewRecode)
            {
                newRecodeObj.SetActive(true);
            }
            else
            {
                newRecodeObj.SetActive(false);
            }

            // リザルトで表示するデータの取得
            int hScore = Ranking.GetHighScore();	// ハイスコア
            // getStageNum() + 1 is the stage count shown, matching the number the stage telop
            // displays.
            int stageNum = RailManager.Instance.getStageNum() + 1;	// ステージ数

            // 数字を0埋めして表示する /////////////////////////////////
            DispText(scoreNumObj, "Score", s);
            DispText(highScoreNumObj, "HighScore", hScore);
            DispText(stageNumObj, "Stage", stageNum);

            // アニメーション用データ ////////////////////////////
            mPos = this.transform.localPosition;
            // Y is zeroed so that the height in Update comes entirely from the curve value.
            mPos.y = 0;

            // サウンド //////////////////////////////////////////
            Sound.SE.PlayByOrder("ui_telop_window_my_a_01", transform.position, -1);// 出てくるSE
            Sound.BGM.FadeOut("m01_stage_speaker_intro_loop_sus", 0);	// BGMのフェードアウト処理
            StartCoroutine(Delay.Do<string>(Sound.BGM.Play, "j_result_speaker", 0.3f)); // BGMのフェードインの開始

            // ボタンマネージャー消す
            GameObject.Find("ButtonManager").SetActive(false);

        }

        /// <summary>
        /// 渡された値を3桁で表示するための文字列に変換して返す
        /// </summary>
        string IntToString(int num)
        {
            // The format pads to at least three digits, for example 7 becomes "007". Larger values
            // keep every digit, for example 1234 stays "1234", which the cut below reduces to
            // "234".
            string str = num.ToString("000");
            int length = str.Length;
            // 桁が3桁以上なら手前の桁を捨てる(999超えた時用)
            if (length > 3)
            {
                str = str.Substring(length - 3, 3);
            }
            // 3桁以下の時はそのまま
            return str;
        }

        /// <summary>
        /// 数値をテキストメッシュに表示する
        /// </summary>
        /// <param name="obj">テキストメッシュのオブジェ</param>
        /// <param name="num">変換したい数値</param>
        void DispText(GameObject obj, string mes, int num)
        {
            TextMesh tm = obj.GetComponent<TextMesh>();
            string dispNum = IntToString(num);
            // Each digit is followed by a space, for example mes "Score" and num 42 give "Score :
            // 0 4 2 ".
            tm.text = mes + " : ";
            tm.text += dispNum.Substring(0, 1) + " ";
            tm.text += dispNum.Substring(1, 1) + " ";
            tm.text += dispNum.Substring(2, 1) + " ";
        }

        // Update is called once per frame
        void Update()
        {
            // Nothing moves until waitTimer reports done. After that animTimer drives the slide,
            // and once it is done the voice, pause and popups run only while mIsVoice is still
            // true.
            if (!waitTimer.Update())
            {
                // 待機時間中はreturn 
                return;
            }
            if (animTimer.Update())
            {
                // アニメーション終了後

                // アニメーション終了後にSE再生開始判定
                if (mIsVoice)
                {
                    // The high-score check below runs after Start has already stored this score,
                    // so a score equal to the stored high score also opens the high-score popup.
                    Sound.SE.PlayByOrder("voice_male_kids_my_b_01", transform.position, -1);

                    mIsVoice = false;

                    // ポーズ掛ける
                    Pauser.Pause();
                    // スコアがハイスコアより高いときはHigh Scoreが表示できる
                    if (SystemManager.Instance.score >= Ranking.GetHighScore())
                    {
                        /*ネーム入力あり*/ submit.PopupWindow.Instance.DisplayPopupWindowHighScore();
                    }

                    /*ネーム入力あり*/ submit.PopupWindow.Instance.DisplayPopupWindow();
                }
                // Returning here keeps the slide code below from running once the animation has
                // ended.
                return;
            }
            // 演出
            float rate = animCurve.Evaluate(animTimer.timeRate);	// 割合
            // Example: fromY 12, toY 0 and a curve value of 0.25 give 12 + (0 - 12) * 0.25 = 9.
            float diffY = (toY - fromY) * rate + fromY;				// Ｙ座標変化量

            Vector3 addPos = (Vector3.up * diffY);
            transform.position = mPos + addPos;
        }
    }
}
